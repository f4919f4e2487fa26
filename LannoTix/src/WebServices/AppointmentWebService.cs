/*
 * Builds the appointment requests for the REST client and passes each task through Call from the
 * base class. Values are formatted for the query string: dates through ToQuery, a double duration
 * in invariant culture, user and physician ids escaped with null sent as empty. Every client call
 * passes true as its last argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Enums;

namespace LannoTix.WebServices
{
    public class AppointmentWebService : WebServiceBase, IAppointmentWebService
    {
        private const string AppointmentEndPoint = "/api/Appointment";
        private const string CheckEndPoint = "/api/AppointmentCheck";
        private const string MoveCheckEndPoint = "/api/AppointmentMoveCheck";
        private const string SmsOfficeEndPoint = "/api/SmsOffice";
        private const string SmsSummaryEndPoint = "/api/SmsSummary";

        public AppointmentWebService(IRestService restService) : base(restService)
        { }

        /// <summary>
        /// The appointment itself is left out of the conflicts.
        /// </summary>
        public Task<AppointmentCheckModel> CheckAppointment(Appointment appointment, int reccurenceCount)
        {
            // The duration is the span in minutes, so 9:00 to 9:45 sends 45, and the id goes in as
            // an extra query parameter.
            return Check(appointment.StartDateTime, (appointment.EndDateTime - appointment.StartDateTime).TotalMinutes, reccurenceCount, appointment.PhysicianId, $"&id={appointment.Id}");
        }

        public Task<AppointmentCheckModel> CheckAppointment(DateTime startDateTime, double duration, int reccurenceCount, string userId)
        {
            // No id is appended, so the check covers a new slot.
            return Check(startDateTime, duration, reccurenceCount, userId, null);
        }

        private Task<AppointmentCheckModel> Check(DateTime start, double duration, int count, string userId, string more)
        {
            // Invariant culture keeps the decimal point, so 45.5 is sent as "45.5" whatever the
            // device culture; more is appended as given, after count.
            return Call(Client.Get<AppointmentCheckModel>($"{CheckEndPoint}?start={ToQuery(start)}&duration={duration.ToString(CultureInfo.InvariantCulture)}&count={count}&userId={Uri.EscapeDataString(userId ?? "")}{more}", true));
        }

        public Task<AppointmentMoveCheckModel> CheckMoveAppointment(int appointmentId, DateTime date, TimeSpan time, int duration)
        {
            // The time of day of date is dropped and replaced by time, so a date at 14:30 with
            // time 09:15 sends 09:15 of that day.
            return Call(Client.Get<AppointmentMoveCheckModel>($"{MoveCheckEndPoint}?id={appointmentId}&start={ToQuery(date.Date + time)}&duration={duration}", true));
        }

        public Task<IList<Appointment>> LastFrom(DateTime lastUpdatedDate)
        {
            return Call(Client.Get<IList<Appointment>>($"{AppointmentEndPoint}?lmd={ToQuery(lastUpdatedDate)}", true));
        }

        public Task<SmsOffice> SmsForOffice(MobileSmsTrigger trigger, bool includeToBeConfirmed)
        {
            // The trigger and flag travel as a JSON body rather than in the query string.
            return Call(Client.PostJson<SmsOffice>(SmsOfficeEndPoint, new SmsOfficeModel { Trigger = trigger, IncludeToBeConfirmed = includeToBeConfirmed }, true));
        }

        /// <summary>
        /// A null id asks for every physician of the office.
        /// </summary>
        public Task<SmsOffice> SmsForOfficeByDay(DateTime date, string id, bool includeCancelledAppointments)
        {
            // The flag is written with bool.ToString, so it is sent as "True" or "False".
            return Call(Client.Get<SmsOffice>($"{SmsOfficeEndPoint}?date={ToQuery(date)}&physicianId={Uri.EscapeDataString(id ?? "")}&includeCancelled={includeCancelledAppointments}", true));
        }

        public Task<AppointmentsSummaries> SmsSummary(DateTime date, string id, AppointmentSummaryCriteria selectedCriteriaKey)
        {
            // The criteria are sent as their integer value.
            return Call(Client.Get<AppointmentsSummaries>($"{SmsSummaryEndPoint}?date={ToQuery(date)}&physicianId={Uri.EscapeDataString(id ?? "")}&criteria={(int)selectedCriteriaKey}", true));
        }

        public Task<SuccessModel<Appointment>> Edit(EditRdvModel model)
        {
            // Edit uses PUT and New uses POST on the same endpoint, and their results are of
            // different types.
            return Call(Client.PutJson<SuccessModel<Appointment>>(AppointmentEndPoint, model, true));
        }

        public Task<SuccessModel<PatientSummary>> New(NewRdvModel model)
        {
            return Call(Client.PostJson<SuccessModel<PatientSummary>>(AppointmentEndPoint, model, true));
        }
    }
}
