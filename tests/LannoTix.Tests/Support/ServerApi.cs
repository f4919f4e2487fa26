/*
 * Signs in to the server with a fixed login, then sends one JSON request with the returned token
 * and gives back the parsed reply; each call makes its own HttpClient and signs in again.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LannoTix.Tests.Support
{
    public static class ServerApi
    {
        /// <summary>Sends a request to the server stand-in as kine.martin (as the web portal would); the reply's JSON.</summary>
        public static async Task<JToken> Api(this TestServer server, HttpMethod method, string path, object body = null)
        {
            using var http = new HttpClient { BaseAddress = new Uri(server.Url) };
            var login = await http.PostAsync("token", new StringContent("{\"Login\":\"kine.martin\",\"Password\":\"motdepasse\"}", Encoding.UTF8, "application/json"));
            // The access_token from the sign-in reply becomes the Bearer header, so this must be
            // set before SendAsync.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(await login.Content.ReadAsStringAsync())["access_token"]);
            var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // A status outside 2xx throws here instead of reaching the body.
            var text = await (await http.SendAsync(request)).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
            // An empty body gives null, because JToken.Parse would throw on it.
            return text == "" ? null : JToken.Parse(text);
        }
    }
}
