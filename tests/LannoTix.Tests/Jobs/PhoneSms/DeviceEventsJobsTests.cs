/*
 * Runs the SMS phone through device-level events. One test books an appointment, sends SMS to all
 * patients twice, reports a delivery between the sends and turns airplane mode on before the
 * second. It then reads the device log for the sent, delivered and radio-off toasts. The other
 * test stops the server and makes a push message crash the handler so the error is saved to a
 * file. It then restarts against a new server to find the report stored there and the file
 * removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.AndroidSMS.Activities;
using LannoTix.Models.Api;
using LannoTix.Models.Local;
using LannoTix.Server;
using LannoTix.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LannoTix.Tests.Jobs.PhoneSms
{
    /// <summary>D3 and D6 on the SMS phone: the radio's reports of the SMS sent, and a crash reported while the server is down.</summary>
    public class DeviceEventsJobsTests
    {
        [Fact]
        public async Task SentAndDeliveredReportsShowTheirToasts()
        {
            await using var phone = await SmsPhone.StartAsync();
            await phone.Book("Dupont", "0612345678", DateTime.Today.AddDays(1).AddHours(10));
            SignInJobsTests.ToHome();
            // A zero delay between messages lets each send finish within SendToAll's one-second
            // wait.
            UserSettings.Current.DelayBetweenSms = 0;
            try
            {
                SendToAll();
                await Phone.ReportDelivered(1);
                Phone.SetSetting("global", "airplane_mode_on", "1");
                SendToAll();
            }
            finally
            {
                // Restored in finally so airplane mode does not carry over into other tests.
                Phone.SetSetting("global", "airplane_mode_on", "0");
            }

            var toasts = phone.Device.ToString();
            Assert.Contains("[toast] SMS sent", toasts);
            Assert.Contains("[toast] SMS delivered", toasts);
            Assert.Contains("[toast] Radio off", toasts);
        }

        [Fact]
        public async Task CrashWhileTheServerIsDownIsSentAtTheNextStart()
        {
            await using var phone = await SmsPhone.StartAsync();
            await phone.Server.App.StopAsync();

            // A push id beyond Int32 makes the message service throw: the activity's handler reports it.
            await Phone.PushMessage(new Dictionary<string, string> { ["AppointmentId"] = "99999999999" });
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
            var saved = Path.Combine(Phone.DataDir, "files", "errorsTemp.dat");
            Assert.Contains("OverflowException", File.ReadAllText(saved));

            await using var server = await TestServer.StartAsync();
            Phone.Launch(typeof(MainActivity));
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));

            var store = server.App.Services.GetRequiredService<Store>();
            // The store keeps received crash reports in a private field, which is read here by
            // reflection.
            var errors = (List<MobileExceptionReport>)typeof(Store).GetField("_errors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(store);
            Assert.Contains(errors, x => x.Type == typeof(OverflowException).FullName);
            // The saved error file is deleted once its report has reached the server.
            Assert.False(File.Exists(saved));
        }

        private static void SendToAll()
        {
            Screen.Tap("SMS à tous les patients");
            Screen.Tap("Envoyer");
            HeadlessPlatform.Wait(TimeSpan.FromSeconds(1));
        }
    }
}
