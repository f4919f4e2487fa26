/*
 * Fetches the recent ApplicationVersion entries, with call outcome exposed through the
 * IWebServiceBase members.
 */
using LannoTix.Models.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface IVersionWebService : IWebServiceBase
    {
        Task<IEnumerable<ApplicationVersion>> LastVersions();
    }
}
