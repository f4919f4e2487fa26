/*
 * Pushes one SmsBulkLog to the server and returns a bool; unlike its neighbours it does not extend
 * IWebServiceBase.
 */
using LannoTix.Models.Db;
using System.Threading.Tasks;

namespace LannoTix.Interfaces.WebServices
{
    public interface ISmsTraceWebService
    {
        Task<bool> Push(SmsBulkLog model);
    }
}
