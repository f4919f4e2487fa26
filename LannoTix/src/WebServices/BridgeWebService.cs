/*
 * Uploads one data file of a batch to the bridge endpoint. It builds a multipart body from a
 * DataFileModel that carries the batch position and software source, then posts that body through
 * Call.
 */
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Api.Bridge;
using LannoTix.Models.Bridge;

namespace LannoTix.WebServices
{
    public class BridgeWebService : WebServiceBase, IBridgeWebService
    {
        private const string DataFileEndPoint = "/api/Bridge/DataFile";

        public BridgeWebService(IRestService restService) : base(restService)
        { }

        public async Task<ApiFileInfo> UploadDataFiles(IProgessable progessable, int total, int current, SoftwareSource source)
        {
            // total and current place this file within its batch, for example file 2 of 5.
            // progessable goes to the body builder along with them.
            var content = await WebApiHelper.BuildMultipartFileRequestContent(new DataFileModel { TotalFiles = total, CurrentFile = current, SoftwareSource = source }, progessable);
            return await Call(Client.PostMultipart<ApiFileInfo>(DataFileEndPoint, content, true));
        }
    }
}
