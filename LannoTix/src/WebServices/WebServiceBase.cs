using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;

namespace LannoTix.WebServices
{
    /// <summary>
    /// Keeps the outcome of the last REST call so callers can check IsSuccess and Message after
    /// awaiting a method.
    /// </summary>
    public class WebServiceBase : IWebServiceBase
    {
        public const string ApiBase = "/api";

        public IRestService Client { get; }

        protected WebServiceBase(IRestService restService)
        {
            Client = restService;
        }

        public bool IsSuccess { get; private set; }
        public string Message { get; private set; }
        public HttpStatusCode Status { get; private set; }

        /// <summary>
        /// Each public call must run this after its request, otherwise the properties still
        /// describe the previous call.
        /// </summary>
        protected void SetRestServiceResult()
        {
            IsSuccess = Client.IsSuccess;
            Message = Client.Message;
            Status = Client.Status;
        }

        /// <summary>
        /// Awaits a call of the client, then records its outcome.
        /// </summary>
        protected async Task<T> Call<T>(Task<T> call)
        {
            var ret = await call;
            SetRestServiceResult();
            return ret;
        }

        /// <summary>
        /// A date for a query string, in round-trip format so the server reads it back exactly.
        /// </summary>
        protected static string ToQuery(DateTime date)
        {
            return Uri.EscapeDataString(date.ToString("o", CultureInfo.InvariantCulture));
        }
    }
}
