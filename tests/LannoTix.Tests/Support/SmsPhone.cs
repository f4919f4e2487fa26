using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.AndroidSMS.Activities;
using LannoTix.Models.Local;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Permissions;

namespace LannoTix.Tests.Support
{
    /// <summary>
    /// The SMS app (LannoTix.AndroidSMS) launched as the phone host launches it (stubs/AndroidHost), in a new storage,
    /// against the server stand-in; the statics the previous program left are cleared first and last.
    /// </summary>
    public sealed class SmsPhone : IAsyncDisposable
    {
        public TestServer Server { get; private set; }

        /// <summary>What the device printed (SMS, notifications, activities started, permission prompts).</summary>
        public StringWriter Device { get; } = new StringWriter();

        /// <summary>Starts the phone on the sign-in page, SMS and phone-state permissions granted or not, the app at its version or an older one.</summary>
        public static async Task<SmsPhone> StartAsync(bool granted = true, string version = null)
        {
            var phone = new SmsPhone { Server = await TestServer.StartAsync() };
            Reset();
            Phone.Outbox.Clear();
            Phone.Out = phone.Device;
            var data = Directory.CreateTempSubdirectory().FullName;
            var manifest = Path.Combine(data, "AndroidManifest.xml");
            var text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            File.WriteAllText(manifest, version == null ? text : text.Replace("versionName=\"1.0.0\"", $"versionName=\"{version}\""));
            Phone.Install(typeof(MainActivity).Assembly, manifest, data);
            foreach (var permission in new[] { "SEND_SMS", "READ_PHONE_STATE", "POST_NOTIFICATIONS" })
                Phone.SetPermission(permission, granted);
            Phone.Launch(typeof(MainActivity));
            HeadlessPlatform.RunUntilIdle();
            return phone;
        }

        /// <summary>Signs in with the form, as kine.martin by default.</summary>
        public static void SignIn(string user = "kine.martin", string password = "motdepasse")
        {
            Screen.Type("LoginEntry", user);
            Screen.Type("PasswordEntry", password);
            Screen.Tap("Se connecter");
        }

        /// <summary>
        /// Books a new patient with that mobile into a new confirmed slot of kine.martin, as the agenda does (NewSlotModel's keys:
        /// date, hour, duration, names, a Mobile number, new patient, confirmed, AddPatient).
        /// </summary>
        public Task Book(string lastName, string mobile, DateTime start) => Server.Api(HttpMethod.Post, "api/NewSlot", new JObject
        {
            ["a"] = start.Date, ["b"] = start.ToString("HH:mm"), ["c"] = 30, ["i"] = lastName, ["j"] = "Anne",
            ["l"] = new JObject { ["p"] = mobile, ["t"] = 4 }, ["m"] = 4, ["n"] = true, ["w"] = true, ["x"] = 1
        });

        private static void Reset()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            typeof(GlobalSettings).GetProperty(nameof(GlobalSettings.Current)).SetValue(null, null);
            typeof(UserSettings).GetProperty(nameof(UserSettings.Current)).SetValue(null, null);
            typeof(MainActivity).GetField("_isInitialized", flags).SetValue(null, false);
            typeof(App).Assembly.GetType("LannoTix.Services.NavigationService").GetField("_currentMainPage", flags).SetValue(null, null);
        }

        public async ValueTask DisposeAsync()
        {
            Reset();
            AppConfig.IsSmsApp = false;
            CrossConnectivity.Force(null);
            CrossPermissions.Answer = Plugin.Permissions.Abstractions.PermissionStatus.Granted;
            Phone.Out = Console.Out;
            await Server.DisposeAsync();
        }
    }
}
