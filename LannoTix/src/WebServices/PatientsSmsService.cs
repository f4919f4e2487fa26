/*
 * Asks the server which patients an SMS would reach, either as a summary model or as the full list
 * of phones. Both calls build their filters through Query, so the two requests match.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Models.Api;

namespace LannoTix.WebServices
{
    public class PatientsSmsService : WebServiceBase, IPatientsSmsService
    {
        private const string PatientSmsEndPoint = "/api/PatientSms";

        public PatientsSmsService(IRestService restService) : base(restService)
        { }

        public Task<PatientsSmsModel> GetSummary(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end)
        {
            return Call(Client.Get<PatientsSmsModel>($"{PatientSmsEndPoint}/Summary?{Query(isOffice, withComingAppointment, start, end)}", true));
        }

        public Task<IEnumerable<PatientPhone>> GetFull(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end)
        {
            return Call(Client.Get<IEnumerable<PatientPhone>>($"{PatientSmsEndPoint}?{Query(isOffice, withComingAppointment, start, end)}", true));
        }

        private static string Query(bool isOffice, bool withComingAppointment, DateTime? start, DateTime? end)
        {
            // Booleans print as True or False, and each date is added only when it has a value.
            // For example, isOffice false, withComingAppointment true and no dates give
            // isOffice=False&withComingAppointment=True.
            return $"isOffice={isOffice}&withComingAppointment={withComingAppointment}"
                   + (start.HasValue ? "&start=" + ToQuery(start.Value) : "")
                   + (end.HasValue ? "&end=" + ToQuery(end.Value) : "");
        }
    }
}
