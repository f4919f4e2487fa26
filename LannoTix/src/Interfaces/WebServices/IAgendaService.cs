/*
 * Agenda web calls: list a user's week configurations, assign a week, and create a new slot. Both
 * write calls also take an isOffice flag.
 */
using LannoTix.Models.Api;
using LannoTix.Models.Api.Agenda;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IAgendaService : IWebServiceBase
    {
        Task<IEnumerable<AgendaConfigApi>> GetWeekTypes(string userId);
        Task AssignWeek(AssignConfigurationModel model, bool isOffice);
        Task NewSlot(NewSlotModel model, bool isOffice);
    }
}
