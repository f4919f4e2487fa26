/*
 * Shared members of each web service: its IRestService client, plus a success flag, a message and
 * an HTTP status describing a call's outcome.
 */
using Mobile.Core.Interfaces;
using System.Net;

namespace LannoTix.Interfaces.WebServices
{
    public interface IWebServiceBase
    {
        IRestService Client { get; }

        bool IsSuccess { get; }
        string Message { get; }
        HttpStatusCode Status { get; }
    }
}
