/*
 * Reads office data. The base endpoint gives the office's physicians as one model. The Shared
 * sub-path gives a list of PhysicianSMSColorDTO entries.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;

namespace LannoTix.WebServices
{
    public class OfficeWebService : WebServiceBase, IOfficeWebService
    {
        private const string OfficeEndPoint = "/api/Office";

        public OfficeWebService(IRestService restService) : base(restService)
        { }

        public Task<OfficePhysicians> Physicians()
        {
            return Call(Client.Get<OfficePhysicians>(OfficeEndPoint, true));
        }

        public Task<List<PhysicianSMSColorDTO>> AllPhysiciansShared()
        {
            // Unlike Physicians, this answer is a plain List rather than a wrapper model.
            return Call(Client.Get<List<PhysicianSMSColorDTO>>($"{OfficeEndPoint}/Shared", true));
        }
    }
}
