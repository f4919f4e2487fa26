/*
 * Sends each call through one shared HttpClient with an Accept JSON header and, for authenticated
 * calls, a bearer token from GetToken. It then stores status, success and the server's error
 * message on the instance before returning the deserialized body or default(T). The public verbs
 * only pick the method and body for Send; callers check IsSuccess or Status after the await and
 * ask GetErrorMessage for text to show.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mobile.Core.Services
{
    /// <summary>
    /// JSON REST client. Relative urls resolve against BaseUrl; IsSuccess, Message and Status
    /// describe the last call. An unreachable server gives ServiceUnavailable.
    /// </summary>
    public class RestServiceBase : IRestService
    {
        /// <summary>
        /// Shared by every instance and call; when the 30-second timeout expires the call throws
        /// TaskCanceledException, which Send reports as an unreachable server.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Static, so one base address serves all instances; it must be set before any relative url
        /// is sent, else ToUri throws InvalidOperationException.
        /// </summary>
        public static string BaseUrl { get; set; }

        /// <summary>
        /// These describe the latest call on this instance; read them right after awaiting, since
        /// the next call overwrites them.
        /// </summary>
        public bool IsSuccess { get; private set; }
        public string Message { get; private set; }
        public HttpStatusCode Status { get; private set; }

        /// <summary>
        /// The bearer token sent when a call is authenticated; none by default.
        /// </summary>
        protected virtual string GetToken()
        {
            // A null token means no Authorization header, even for calls marked authenticated;
            // subclasses override this to supply one.
            return null;
        }

        public Task<T> Get<T>(string url, bool authenticated)
        {
            return Send<T>(HttpMethod.Get, url, null, authenticated);
        }

        public Task<T> PostJson<T>(string url, object data, bool authenticated)
        {
            return Send<T>(HttpMethod.Post, url, ToJson(data), authenticated);
        }

        public Task<T> PutJson<T>(string url, object data, bool authenticated)
        {
            return Send<T>(HttpMethod.Put, url, ToJson(data), authenticated);
        }

        public Task<T> Delete<T>(string url, bool authenticated)
        {
            return Send<T>(HttpMethod.Delete, url, null, authenticated);
        }

        public Task<T> PostMultipart<T>(string url, HttpContent content, bool authenticated)
        {
            return Send<T>(HttpMethod.Post, url, content, authenticated);
        }

        public string GetErrorMessage()
        {
            // A message read from the server's body wins over the status texts; for example a 500
            // without one gives the default text with 500.
            if (!string.IsNullOrWhiteSpace(Message))
                return Message;
            switch (Status)
            {
                case HttpStatusCode.ServiceUnavailable:
                    return "Le serveur est injoignable. Vérifiez votre connexion internet.";
                case HttpStatusCode.Unauthorized:
                    return "Identifiant ou mot de passe incorrect.";
                case HttpStatusCode.Forbidden:
                    return "Accès refusé.";
                case HttpStatusCode.NotFound:
                    return "Ressource introuvable.";
                case HttpStatusCode.BadRequest:
                    return "Requête invalide.";
                default:
                    return $"Une erreur est survenue ({(int)Status}).";
            }
        }

        private static HttpContent ToJson(object data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        private static Uri ToUri(string url)
        {
            if (url.Contains("://"))
                return new Uri(url);
            var baseUrl = BaseUrl ?? throw new InvalidOperationException("RestServiceBase.BaseUrl is not set.");
            // Adding the trailing slash and trimming the leading one keep BaseUrl's path: a base
            // ending in /api with url /users gives /api/users, while without the added slash users
            // would replace api, and a leading slash would replace the whole path.
            return new Uri(new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/"), url.TrimStart('/'));
        }

        private async Task<T> Send<T>(HttpMethod method, string url, HttpContent content, bool authenticated)
        {
            var request = new HttpRequestMessage(method, ToUri(url)) { Content = content };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var token = authenticated ? GetToken() : null;
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string body;
            try
            {
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    Status = response.StatusCode;
                    IsSuccess = response.IsSuccessStatusCode;
                    body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is WebException)
            {
                // Connection failures and timeouts leave no HTTP status, so they become
                // ServiceUnavailable with no message; GetErrorMessage then gives the connection
                // text.
                Status = HttpStatusCode.ServiceUnavailable;
                IsSuccess = false;
                Message = null;
                return default(T);
            }
            finally
            {
                request.Dispose();
            }

            if (!IsSuccess)
            {
                // For an error status the body is read only for a message; the caller gets
                // default(T).
                Message = ReadServerMessage(body);
                return default(T);
            }
            // Cleared so a message from an earlier failed call does not linger.
            Message = null;
            // An empty body, as with 204 No Content, gives default(T) even on success.
            if (string.IsNullOrWhiteSpace(body))
                return default(T);
            // A plain-text answer is taken as is when a string is expected.
            if (typeof(T) == typeof(string) && !body.TrimStart().StartsWith("\""))
                return (T)(object)body;
            return JsonConvert.DeserializeObject<T>(body);
        }

        /// <summary>
        /// The server's message: a JSON string, or the "Message" of a JSON object.
        /// </summary>
        private static string ReadServerMessage(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
                return null;
            try
            {
                // Examples: a body that is the JSON string "Bad" gives Bad; an object with a
                // message key in any case gives its value; an array, a number or non-JSON text
                // gives null.
                var token = JToken.Parse(body);
                if (token.Type == JTokenType.String)
                    return (string)token;
                return (string)(token as JObject)?.GetValue("Message", StringComparison.OrdinalIgnoreCase);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
