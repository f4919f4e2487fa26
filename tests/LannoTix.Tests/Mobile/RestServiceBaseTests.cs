/*
 * Runs RestServiceBase against an HttpListener on a free loopback port, which answers one request
 * per ServeOnce call. Each test starts ServeOnce before the client call so the listener is already
 * waiting, then awaits it to get the path and Authorization header it saw. BaseUrl is static, so
 * the class joins a named collection whose members xUnit runs one after another. The tests cover
 * relative and absolute URLs, the bearer header, the success flag, the status and the server's
 * error message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Mobile.Core.Services;
using Xunit;

namespace LannoTix.Tests.Mobile
{
    /// <summary>
    /// RestServiceBase against a one-request HTTP server on a free loopback port.
    /// </summary>
    [Collection("RestServiceBase.BaseUrl")]
    public class RestServiceBaseTests
    {
        private class TokenRestService : RestServiceBase
        {
            /// <summary>
            /// Returns a fixed token, which is sent as a bearer token whenever a call asks for
            /// authentication.
            /// </summary>
            protected override string GetToken() => "jeton";
        }

        private class Answer
        {
            public int Value { get; set; }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port. Stopping the TcpListener releases that port
            // for the HttpListener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request with status and body; gives back "path|Authorization".
        /// </summary>
        private static async Task<string> ServeOnce(HttpListener listener, HttpStatusCode status, string body)
        {
            var context = await listener.GetContextAsync();
            // A missing header reads as null and concatenates as empty, so an unauthenticated call
            // gives "path|".
            var seen = context.Request.Url.AbsolutePath + "|" + context.Request.Headers["Authorization"];
            context.Response.StatusCode = (int)status;
            // A null body leaves the response empty, which the client turns into a null result.
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            }
            // Closing the response sends it and ends the exchange for the client.
            context.Response.Close();
            return seen;
        }

        private static HttpListener Listen(out string baseUrl)
        {
            baseUrl = $"http://127.0.0.1:{FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            return listener;
        }

        [Fact]
        public async Task RelativeUrlsResolveAgainstBaseUrlAndCarryTheBearerToken()
        {
            using var listener = Listen(out var baseUrl);
            RestServiceBase.BaseUrl = baseUrl;
            var service = new TokenRestService();

            // Started but not awaited, so the listener is waiting when the client sends.
            var served = ServeOnce(listener, HttpStatusCode.OK, "{\"Value\":42}");
            // The leading slash still resolves under BaseUrl: the server sees /api/Value with the
            // bearer header.
            var answer = await service.Get<Answer>("/api/Value", true);
            Assert.Equal("/api/Value|Bearer jeton", await served);
            Assert.Equal(42, answer.Value);
            Assert.True(service.IsSuccess);

            served = ServeOnce(listener, HttpStatusCode.OK, null);
            // Without a leading slash the path also resolves under BaseUrl. False sends no
            // Authorization header. An empty 200 body gives null but still counts as success.
            Assert.Null(await service.PostJson<Answer>("api/value", new Answer(), false));
            Assert.Equal("/api/value|", await served);
            Assert.True(service.IsSuccess);
        }

        [Fact]
        public async Task FailureKeepsTheStatusAndTheServerMessage()
        {
            using var listener = Listen(out var baseUrl);
            var service = new RestServiceBase();

            var served = ServeOnce(listener, HttpStatusCode.Conflict, "{\"Message\":\"Créneau déjà pris\"}");
            // An absolute URL is used as given, so BaseUrl is not needed here.
            Assert.Null(await service.PutJson<Answer>(baseUrl + "api/Appointment", new Answer(), true));
            await served;

            Assert.False(service.IsSuccess);
            Assert.Equal(HttpStatusCode.Conflict, service.Status);
            // The message is taken from the Message field of the JSON error body.
            Assert.Equal("Créneau déjà pris", service.GetErrorMessage());
        }

        [Fact]
        public async Task NotModifiedIsNotASuccess()
        {
            using var listener = Listen(out var baseUrl);
            var service = new RestServiceBase();

            var served = ServeOnce(listener, HttpStatusCode.NotModified, null);
            // A 304 carries no body and is not counted as a success.
            await service.Get<Answer>(baseUrl + "api/Value", false);
            await served;

            Assert.False(service.IsSuccess);
            Assert.Equal(HttpStatusCode.NotModified, service.Status);
        }

        [Fact]
        public async Task UnreachableServerGivesServiceUnavailable()
        {
            var service = new RestServiceBase();

            // Nothing listens on the released port, so the call fails. The service then reports
            // 503 with a non-empty message, and the await does not throw.
            await service.Delete<Answer>($"http://127.0.0.1:{FreePort()}/api/Value", true);

            Assert.False(service.IsSuccess);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, service.Status);
            Assert.False(string.IsNullOrEmpty(service.GetErrorMessage()));
        }
    }
}
