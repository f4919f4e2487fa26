// Stand-in for the phone: installs the SMS app on the Android stand-in, launches MainActivity as the launcher does
// (or, with --boot, starts as after a restart: BOOT_COMPLETED to the app, no activity), then reads commands, one a
// line, from stdin or from the script file given: the screen's commands (as the desktop host) and the device's events.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;
using Android.Telephony;
using FormsPlatform;
using LannoTix.AndroidSMS.Activities;
using Plugin.Connectivity;

namespace AndroidHost
{
    public static class Program
    {
        /// <summary>
        /// AndroidHost [--data FOLDER] [--boot] [ACTIVITY] [SCRIPT]: ACTIVITY is the assembly-qualified name of the activity to
        /// launch (default: the SMS app's); FOLDER is the app's storage (kept between runs); --boot launches nothing and
        /// delivers BOOT_COMPLETED, as a phone that has just started.
        /// </summary>
        public static void Main(string[] args)
        {
            var names = args.Where((a, i) => !a.StartsWith("--") && (i == 0 || args[i - 1] != "--data")).ToList();
            var activity = names.Select(n => Type.GetType(n)).FirstOrDefault(t => t != null) ?? typeof(MainActivity);
            var script = names.FirstOrDefault(n => Type.GetType(n) == null);
            // Another app than the SMS one has its manifest, and its storage by default, under its assembly's name.
            var app = activity.Assembly == typeof(MainActivity).Assembly ? "" : activity.Assembly.GetName().Name;
            var data = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), app == "" ? "lannotix-android" : app);
            Phone.Install(activity.Assembly, Path.Combine(AppContext.BaseDirectory, app, "AndroidManifest.xml"), data);
            if (args.Contains("--boot"))
            {
                // The phone's main thread, where the app's process takes the broadcast once the loop runs.
                HeadlessPlatform.Init(Xamarin.Forms.Device.Android);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Phone.Boot());
            }
            else
                Phone.Launch(activity);
            var loop = new CommandLoop(Console.Out);
            AddDeviceCommands(loop);
            using (var input = script != null ? File.OpenText(script) : Console.In)
                loop.Run(input).GetAwaiter().GetResult();
        }

        private static void AddDeviceCommands(CommandLoop loop)
        {
            loop.Add("back", "back                 the back button (on another app's screen, such as the settings: back to the app)",
                a => Run(() =>
                {
                    if (!Phone.Back())
                        Screen.Back();
                }));
            loop.Add("boot", "boot                 the phone has started: BOOT_COMPLETED", a => Phone.Boot());
            loop.Add("alarms", "alarms               fires the alarms due, lists the others", async a =>
            {
                await Phone.FireDueAlarms();
                Print("alarms", Phone.PendingAlarms());
            });
            loop.Add("work", "work                 runs the queued work (WorkManager)", async a =>
            {
                Print("queued work", Phone.QueuedWork());
                await Phone.RunQueuedWork();
            });
            loop.Add("token", "token TEXT           Firebase gives a new push token", a => Phone.NewToken(Arg(a, 0)));
            loop.Add("push", "push KEY=VALUE ...   Firebase delivers a message (Title, Body, ChannelId, AppointmentId, PatientId, NotificationRedirection)",
                a => Phone.PushMessage(a.Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")));
            loop.Add("sms-sent", "sms-sent N [RESULT]  the network reports SMS N sent: ok (default), GenericFailure, RadioOff, NullPdu, NoService",
                a => Phone.ReportSent(int.Parse(Arg(a, 0)), a.Length < 2 || a[1] == "ok" ? -1 : (int)Enum.Parse<SmsResultError>(a[1], true)));
            loop.Add("sms-delivered", "sms-delivered N      the network reports SMS N delivered", a => Phone.ReportDelivered(int.Parse(Arg(a, 0))));
            loop.Add("outbox", "outbox               lists the SMS the phone sent", a => Run(() => Print("outbox", Phone.Outbox.Select(s => s.ToString()))));
            loop.Add("contacts", "contacts             lists the phone's contacts", a => Run(() => Print("contacts", Contacts.List())));
            loop.Add("notifications", "notifications        lists the notifications shown",
                a => Run(() => Print("notifications", Phone.Notifications.Select(n => $"[{n.Key}] {n.Value}"))));
            loop.Add("clock", "clock [HH:mm|yyyy-MM-dd HH:mm]  sets the phone's clock (forward: that time passes, alarms due fire)", async a =>
            {
                if (a.Length > 0)
                {
                    Phone.SetClock(ClockTime(string.Join(" ", a)));
                    await Phone.FireDueAlarms();
                }
                Console.WriteLine($"[clock] {DateTime.Now:dddd dd/MM/yyyy HH:mm}");
            });
            loop.Add("grant", "grant [PERMISSION]   grants a permission (e.g. SEND_SMS, READ_PHONE_STATE, POST_NOTIFICATIONS, battery), or all those asked",
                a => Answer(a, true));
            loop.Add("deny", "deny [PERMISSION]    denies a permission, or all those asked", a => Answer(a, false));
            loop.Add("sims", "sims N               puts N SIM cards in the phone", a => Run(() => Phone.SetSims(int.Parse(Arg(a, 0)))));
            loop.Add("signal", "signal N             signal bars, 0 (no service) to 4", a => Run(() => Phone.SignalLevel = int.Parse(Arg(a, 0))));
            loop.Add("airplane", "airplane on|off      airplane mode", a => Run(() => Phone.SetSetting("global", "airplane_mode_on", Arg(a, 0) == "on" ? "1" : "0")));
            loop.Add("network", "network on|off|auto  the phone's network (auto: on while the server answers)",
                a => Run(() => CrossConnectivity.Force(Arg(a, 0) == "auto" ? (bool?)null : Arg(a, 0) == "on")));
        }

        private static Task Answer(string[] args, bool granted) => Run(() =>
        {
            if (args.Length > 0 && args[0] == "battery")
                Phone.IgnoresBatteryOptimizations = granted;
            else
                foreach (var permission in args.Length > 0 ? args : Phone.AskedPermissions())
                    Phone.SetPermission(permission, granted);
        });

        /// <summary>A time of day is taken on the day that keeps the clock nearest to the real time.</summary>
        private static DateTime ClockTime(string text)
        {
            if (!TimeSpan.TryParseExact(text, "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                return DateTime.ParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            var utcNow = DateTime.UtcNow;
            return new[] { -1, 0, 1 }.Select(d => DateTime.Today.AddDays(d) + time).OrderBy(t => (t - utcNow).Duration()).First();
        }

        private static void Print(string title, System.Collections.Generic.IEnumerable<string> lines)
        {
            var list = lines.ToList();
            Console.WriteLine($"[{title}] {(list.Count == 0 ? "none" : "")}");
            list.ForEach(l => Console.WriteLine("  " + l));
        }

        private static Task Run(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        private static string Arg(string[] args, int index) =>
            args.Length > index ? args[index] : throw new ArgumentException("Missing argument (help lists the commands)");
    }
}
