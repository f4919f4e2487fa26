using System;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    /// <summary>
    /// When nothing is newer the server answers 304 NotModified: IsSuccess is then false, so the
    /// repository keeps its cached parameters, and the sync screen shows it as a success.
    /// </summary>
    public class ParametersWebService : WebServiceBase, IParametersWebService
    {
        private const string ParametersEndPoint = "/api/Parameters";

        public ParametersWebService(IRestService restService) : base(restService)
        { }

        public Task<PhysicianParameters> GetIfNewer(DateTime lastUpdatedDate)
        {
            return Call(Client.Get<PhysicianParameters>($"{ParametersEndPoint}?lmd={ToQuery(lastUpdatedDate)}", true));
        }
    }
}
