/*
 * Repository contract whose Refresh returns an IWebServiceBase asynchronously.
 */
using System.Threading.Tasks;
using LannoTix.Interfaces.WebServices;

namespace LannoTix.Interfaces
{
  public interface IRepository
  {
    Task<IWebServiceBase> Refresh();
  }
}
