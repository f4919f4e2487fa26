/*
 * Posts an SMS bulk log to the trace endpoint and returns the server's boolean answer through
 * Call.
 */
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using LannoTix.Interfaces.WebServices;
using LannoTix.Models.Db;

namespace LannoTix.WebServices
{
    public class SmsTraceWebService : WebServiceBase, ISmsTraceWebService
    {
        public SmsTraceWebService(IRestService restService) : base(restService)
        { }

        public Task<bool> Push(SmsBulkLog model)
        {
            return Call(Client.PostJson<bool>("/api/SmsTrace", model, true));
        }
    }
}
