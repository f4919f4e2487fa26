using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// JSON REST client. IsSuccess, Message and Status describe the last call.
    /// </summary>
    public interface IRestService
    {
        bool IsSuccess { get; }
        string Message { get; }
        HttpStatusCode Status { get; }
        Task<T> Get<T>(string url, bool authenticated);
        Task<T> PostJson<T>(string url, object data, bool authenticated);
        Task<T> PutJson<T>(string url, object data, bool authenticated);
        Task<T> Delete<T>(string url, bool authenticated);
        Task<T> PostMultipart<T>(string url, HttpContent content, bool authenticated);
        /// <summary>The text to show after a failed call.</summary>
        string GetErrorMessage();
    }
}
