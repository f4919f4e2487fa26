/*
 * Uploads local data files for a SoftwareSource, passing total and current counts and an
 * IProgessable so progress can be reported.
 */
using Mobile.Core.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Bridge;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IBridgeWebService : IWebServiceBase
    {
        Task<ApiFileInfo> UploadDataFiles(IProgessable progessable, int total, int current, SoftwareSource source);
    }
}
