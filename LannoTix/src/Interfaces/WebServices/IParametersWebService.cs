/*
 * Asks for PhysicianParameters through GetIfNewer, given the last known update date.
 */
using LannoTix.Models.Db;
using System;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IParametersWebService : IWebServiceBase
    {
        Task<PhysicianParameters> GetIfNewer(DateTime lastUpdatedDate);
    }
}
