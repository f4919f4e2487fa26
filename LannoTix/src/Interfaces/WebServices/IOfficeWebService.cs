/*
 * Office calls: fetch the office's physicians, and fetch the shared physicians as
 * PhysicianSMSColorDTO entries.
 */
using LannoTix.Models.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IOfficeWebService : IWebServiceBase
    {
        Task<OfficePhysicians> Physicians();
        Task<List<PhysicianSMSColorDTO>> AllPhysiciansShared();
    }
}
