/*
 * Appointment web calls built on IWebServiceBase. They check availability for new, recurring or
 * moved appointments, fetch appointments from a date onward, and build SMS lists and summaries for
 * an office. Edit and create requests return their result wrapped in a SuccessModel.
 */
using Mobile.Core.Models.Api;
using LannoTix.Models;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Dto;
using LannoTix.Models.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IAppointmentWebService : IWebServiceBase
    {
        /// <summary>
        /// The two CheckAppointment overloads both take a recurrence count. One starts from a full
        /// Appointment, the other from a start time, a duration and a user id.
        /// </summary>
        Task<AppointmentCheckModel> CheckAppointment(Appointment appointment, int reccurenceCount);
        Task<AppointmentMoveCheckModel> CheckMoveAppointment(int appointmentId, DateTime date, TimeSpan time, int duration);
        Task<AppointmentCheckModel> CheckAppointment(DateTime startDateTime, double duration, int reccurenceCount, string userId);
        Task<IList<Appointment>> LastFrom(DateTime lastUpdatedDate);
        Task<SmsOffice> SmsForOffice(MobileSmsTrigger trigger, bool includeToBeConfirmed);
        Task<SmsOffice> SmsForOfficeByDay(DateTime date, string id, bool includeCancelledAppointments);
        Task<AppointmentsSummaries> SmsSummary(DateTime date, string id, AppointmentSummaryCriteria selectedCriteriaKey);
        Task<SuccessModel<Appointment>> Edit(EditRdvModel model);
        Task<SuccessModel<PatientSummary>> New(NewRdvModel model);
    }
}
