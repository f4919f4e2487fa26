/*
 * Asks the server for application versions, sending this app's type and version name. It copies
 * the call's outcome into the inherited IsSuccess, Message and Status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;

namespace LannoTix.WebServices
{
    public class VersionWebService : WebServiceBase, IVersionWebService
    {
        private readonly IAppInfo _appInfo;

        private const string VersionEndPoint = "/api/Version";

        public VersionWebService(IRestService restService) : base(restService)
        {
            _appInfo = MobileUnity.Resolve<IAppInfo>();
        }

        public async Task<IEnumerable<ApplicationVersion>> LastVersions()
        {
            // The query carries the hash code of AppType and the version name.
            // SetRestServiceResult lets callers check IsSuccess after the call.
            var result = await Client.Get<IEnumerable<ApplicationVersion>>($"{VersionEndPoint}?type={_appInfo.AppType.GetHashCode()}&version={_appInfo.VersionName}", false);
            SetRestServiceResult();

            return result;
        }
    }
}
