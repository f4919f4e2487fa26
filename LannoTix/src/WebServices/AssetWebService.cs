/*
 * Fetches the assets with a single GET on the asset endpoint through the shared REST client, the
 * task passed through the base class's Call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    public class AssetWebService : WebServiceBase, IAssetWebService
    {
        private const string AssetEndPoint = "/api/Asset";

        public AssetWebService(IRestService restService) : base(restService)
        { }

        public Task<IEnumerable<Asset>> Get()
        {
            return Call(Client.Get<IEnumerable<Asset>>(AssetEndPoint, true));
        }
    }
}
