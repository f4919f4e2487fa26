/*
 * Calls three agenda REST endpoints: it reads week types for a user, assigns a week configuration
 * and creates a new slot. Each request goes through the base class's Client and is followed by
 * SetRestServiceResult from the same base.
 */
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.WebServices
{
    public class AgendaService : WebServiceBase, IAgendaService
    {
        private const string WeekTypeEndPoint = "/api/WeekType";
        private const string NewSlotEndPoint = "/api/NewSlot";

        public AgendaService(IRestService restService)
            : base(restService)
        { }

        public async Task<IEnumerable<AgendaConfigApi>> GetWeekTypes(string userId)
        {
            var ret = await Client.Get<IEnumerable<AgendaConfigApi>>($"{WeekTypeEndPoint}?userId={userId}", true);
            SetRestServiceResult();
            return ret;
        }

        /// <summary>
        /// Posts the model as JSON to the week-type endpoint and discards the response. Adding
        /// isOffice=true to the query is the only difference between office and non-office calls.
        /// </summary>
        public async Task AssignWeek(AssignConfigurationModel model, bool isOffice)
        {
            var url = WeekTypeEndPoint;
            if (isOffice)
            {
                url += "?isOffice=true";
            }
            await Client.PostJson<object>(url, model, true);
            SetRestServiceResult();
        }

        /// <summary>
        /// Uses the same pattern as AssignWeek, but against the new-slot endpoint.
        /// </summary>
        public async Task NewSlot(NewSlotModel model, bool isOffice)
        {
            var url = NewSlotEndPoint;
            if (isOffice)
            {
                url += "?isOffice=true";
            }
            await Client.PostJson<object>(url, model, true);
            SetRestServiceResult();
        }
    }
}
