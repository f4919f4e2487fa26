using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Documents;

namespace LannoTix.WebServices
{
    public class DocumentWebService : WebServiceBase, IDocumentWebService
    {
        private const string DocumentEndPoint = "/api/Document";

        public DocumentWebService(IRestService restService) : base(restService)
        { }

        /// <summary>
        /// Absolute address of a document's content. The token rides in the query, since the
        /// platform downloader sends no header.
        /// </summary>
        public static string FileUrl(int id)
        {
            return $"{AppConfig.BaseUrl.TrimEnd('/')}{DocumentEndPoint}/{id}/File?access_token={Uri.EscapeDataString(UserSettings.Current?.IdentityToken ?? "")}";
        }

        public Task<IEnumerable<PhysicianFile>> LastFrom(DateTime lastUpdatedDate)
        {
            return Call(Client.Get<IEnumerable<PhysicianFile>>($"{DocumentEndPoint}?lmd={ToQuery(lastUpdatedDate)}", true));
        }

        public Task<bool> Delete(int[] ids)
        {
            return Call(Client.Delete<bool>($"{DocumentEndPoint}?{string.Join("&", ids.Select(x => "ids=" + x))}", true));
        }

        /// <summary>
        /// The file's description goes as the JSON part, the file itself as the part "files".
        /// </summary>
        public async Task<ApiFileInfo> Upload(UploadFileViewModel model)
        {
            var content = await WebApiHelper.BuildMultipartFileRequestContent(model.UploadFile, model);
            return await Call(Client.PostMultipart<ApiFileInfo>(DocumentEndPoint, content, true));
        }

        public Task Update(PhysicianFile model)
        {
            return Call(Client.PutJson<object>(DocumentEndPoint, model, true));
        }
    }
}
