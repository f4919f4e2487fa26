using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.AndroidSMS.Activities;
using LannoTix.AndroidSMS.Services;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LannoTix.Tests.AndroidSms
{
    /// <summary>
    /// The SMS app's background jobs, started by the phone as Android starts them: the alarm, the boot, the
    /// push message and the push token.
    /// </summary>
    public class BackgroundJobTests
    {
        [Fact]
        public async Task AlarmInTheEveningWindowSendsTomorrowsReminders()
        {
            try
            {
                // The app arms its alarm at 18:00, for 19:05.
                Phone.SetClock(Nearest(new TimeSpan(18, 0, 0)));
                RearmAlarmChain();
                await using var phone = await SmsPhone.StartAsync();
                await phone.Book("Roux", "0622334455", DateTime.Today.AddDays(1).AddHours(9));
                SmsPhone.SignIn();
                HeadlessPlatform.RunUntilIdle();
                var settings = UserSettings.Current;
                settings.IsAutoSmsReminderActivated = true;
                settings.MobileSmsTrigger = MobileSmsTrigger.LaunchTheDayBeforeAt19;
                settings.Save();

                Phone.SetClock(DateTime.Today.AddHours(19).AddMinutes(6));
                Run(Phone.FireDueAlarms);

                var sms = Assert.Single(Phone.Outbox, x => x.To == "0622334455");
                Assert.Equal("sent", sms.Sent);
                Assert.Contains("9h00", sms.Text);
                Assert.Contains(Phone.PendingAlarms(), x => x.Contains(nameof(SmsAlarmReceiver)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task BootOfASignedInPhoneArmsTheAlarmAndQueuesTheWorker()
        {
            await using var phone = await SmsPhone.StartAsync();
            SmsPhone.SignIn();
            HeadlessPlatform.RunUntilIdle();

            // The phone starts again: the app is installed, nothing of it runs.
            Phone.Install(typeof(MainActivity).Assembly, Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"), Phone.DataDir);
            RearmAlarmChain();
            Run(Phone.Boot);

            Assert.Contains(Phone.QueuedWork(), x => x.Contains(nameof(BackgroundWorker)));
            Assert.Contains(Phone.PendingAlarms(), x => x.Contains(nameof(SmsAlarmReceiver)));
        }

        [Fact]
        public async Task PushMessageShowsItsBannerAndPlaysItsChannelSound()
        {
            await using var phone = await SmsPhone.StartAsync();
            SmsPhone.SignIn();
            // From the first-run settings back to the home page.
            Screen.Back();
            var output = new StringWriter();
            Phone.Out = output;
            try
            {
                var message = new Dictionary<string, string> { ["Title"] = "Nouveau rendez-vous", ["Body"] = "Dupont, demain à 9h", ["ChannelId"] = "mrk_sms_msg" };
                Run(() => Phone.PushMessage(message));
            }
            finally
            {
                Phone.Out = Console.Out;
            }

            Assert.Contains("Nouveau rendez-vous", Screen.Show());
            Assert.Contains($"[sound] android.resource://{Phone.PackageName}/{MainActivity.ChannelInfos[1].ResourceId}", output.ToString());
        }

        [Fact]
        public async Task NewTokenIsRegisteredOnTheServer()
        {
            await using var phone = await SmsPhone.StartAsync();
            SmsPhone.SignIn();
            HeadlessPlatform.RunUntilIdle();

            Run(() => Phone.NewToken("push-token-1"));

            // The server answers true to deleting a token it holds.
            using var http = new HttpClient { BaseAddress = new Uri(phone.Server.Url) };
            var credentials = new StringContent("{\"Login\":\"kine.martin\",\"Password\":\"motdepasse\"}", Encoding.UTF8, "application/json");
            var token = (string)JObject.Parse(await (await http.PostAsync("token", credentials)).Content.ReadAsStringAsync())["access_token"];
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            Assert.Equal("true", await (await http.DeleteAsync("api/PushToken?token=push-token-1")).Content.ReadAsStringAsync());
        }

        /// <summary>Runs a device event to its end while the app's main thread runs.</summary>
        private static void Run(Func<Task> deviceEvent)
        {
            var task = deviceEvent();
            while (!task.IsCompleted)
                HeadlessPlatform.RunUntilIdle();
            task.GetAwaiter().GetResult();
        }

        /// <summary>A new process of the app would arm its alarm chain again; this one is already armed.</summary>
        private static void RearmAlarmChain() => typeof(SmsAlarmReceiver).GetProperty(nameof(SmsAlarmReceiver.IsLaunched)).SetValue(null, false);

        /// <summary>That time of day on the day nearest to now, so that the clock stays near UTC.</summary>
        private static DateTime Nearest(TimeSpan time) =>
            new[] { -1, 0, 1 }.Select(d => DateTime.UtcNow.Date.AddDays(d) + time).OrderBy(t => (t - DateTime.UtcNow).Duration()).First();
    }
}
