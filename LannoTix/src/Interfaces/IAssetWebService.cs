/*
 * Web service contract that fetches Asset records asynchronously, built on IWebServiceBase.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;

namespace LannoTix.Interfaces
{
  public interface IAssetWebService: IWebServiceBase
  {
    Task<IEnumerable<Asset>> Get();
  }
}
