using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Droid;
using LannoTix.Tests.Support;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LannoTix.Tests.Jobs.MainPhone
{
    /// <summary>
    /// The main phone program as its launcher starts it (LannoTix.Android's MainActivity on the Android stand-in), signed in
    /// as kine.martin against the server stand-in; first-run settings and the notifications offer are passed unless kept.
    /// </summary>
    internal static class MainPhone
    {
        public static async Task<TestServer> SignIn(bool toHome = true) => SignIn(await TestServer.StartAsync(), toHome);

        /// <summary>Signs in against a server already holding what the test put there.</summary>
        public static TestServer SignIn(TestServer server, bool toHome = true)
        {
            // As in a fresh process: IsSmsApp false (the SMS app's tests set it) and no settings in memory.
            AppConfig.IsSmsApp = false;
            LannoTix.Models.Local.UserSettings.Logout();
            typeof(LannoTix.Models.Local.GlobalSettings).GetProperty("Current").SetValue(null, null);
            Phone.Install(typeof(MainActivity).Assembly, Path.Combine(AppContext.BaseDirectory, "LannoTix.Android", "AndroidManifest.xml"),
                Directory.CreateTempSubdirectory().FullName);
            Phone.Launch(typeof(MainActivity));
            HeadlessPlatform.RunUntilIdle();
            Screen.Type("LoginEntry", "kine.martin");
            Screen.Type("PasswordEntry", "motdepasse");
            Screen.Tap("Se connecter");
            if (toHome)
            {
                Screen.Tap("Valider");
                Screen.Back();
            }
            return server;
        }

        /// <summary>The page the user sees: the last modal, else the current page of the navigation (and of its tabs).</summary>
        public static Page Top
        {
            get
            {
                var main = Application.Current.MainPage;
                var page = main.Navigation.ModalStack.LastOrDefault() ?? main;
                while (true)
                {
                    if (page is NavigationPage nav)
                        page = nav.CurrentPage;
                    else if (page is TabbedPage tabs)
                        page = tabs.CurrentPage;
                    else
                        return page;
                }
            }
        }

        public static T Vm<T>() => (T)Top.BindingContext;

        /// <summary>What the server holds for kine.martin at an API path.</summary>
        public static async Task<string> Held(this TestServer server, string path) => await (await Client(server)).GetStringAsync("api/" + path);

        /// <summary>Posts the app's model as kine.martin would from elsewhere (the web portal, another device).</summary>
        public static async Task Post(this TestServer server, string path, object model) =>
            (await (await Client(server)).PostAsync("api/" + path, Json(model))).EnsureSuccessStatusCode();

        /// <summary>Uploads a document as the web portal would: its details as JSON, then the file.</summary>
        public static async Task PostFile(this TestServer server, string fileName, string content, object details) =>
            (await (await Client(server)).PostAsync("api/Document", new MultipartFormDataContent
            {
                Json(details),
                { new StringContent(content), "file", fileName }
            })).EnsureSuccessStatusCode();

        private static async Task<HttpClient> Client(TestServer server)
        {
            var client = new HttpClient { BaseAddress = new Uri(server.Url) };
            var login = await client.PostAsync("token", Json(new { Login = "kine.martin", Password = "motdepasse" }));
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)JObject.Parse(await login.Content.ReadAsStringAsync())["access_token"]);
            return client;
        }

        private static StringContent Json(object model) => new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
    }
}
