// Stand-in for the Android device itself: what the OS keeps for the installed app (package, storage, clock,
// alarms, permissions, SIMs, settings, outbox, notifications, queued work) and the events the host drives
// (launch, boot, due alarms, work, push, SMS reports). What the phone shows is printed on Out.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Telephony;
using AndroidX.Work;
using Firebase.Messaging;
using Plugin.Permissions;
using PluginPermission = Plugin.Permissions.Abstractions.Permission;
using PluginStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using EssentialsPermissions = Xamarin.Essentials.Permissions;
using EssentialsStatus = Xamarin.Essentials.PermissionStatus;

namespace Android.Host
{
    public static class Phone
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        private static readonly Stopwatch Uptime = Stopwatch.StartNew();
        private static long _skippedMs;
        private static Timer _alarmClock;
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly List<Alarm> Alarms = new List<Alarm>();
        private static readonly Dictionary<string, bool> Granted = new Dictionary<string, bool>();
        private static readonly List<PermissionRequest> Asked = new List<PermissionRequest>();
        private static readonly Dictionary<string, PeriodicWorkRequest> Work = new Dictionary<string, PeriodicWorkRequest>();

        /// <summary>The Xamarin.Essentials permissions, by the Android permission each one asks.</summary>
        private static readonly Dictionary<string, Type> Essentials = new Dictionary<string, Type>
        {
            ["android.permission.READ_EXTERNAL_STORAGE"] = typeof(EssentialsPermissions.Photos),
            ["android.permission.WRITE_EXTERNAL_STORAGE"] = typeof(EssentialsPermissions.StorageWrite),
            ["android.permission.READ_CONTACTS"] = typeof(EssentialsPermissions.ContactsRead),
            ["android.permission.WRITE_CONTACTS"] = typeof(EssentialsPermissions.ContactsWrite)
        };
        private static readonly Dictionary<string, string> SettingValues = new Dictionary<string, string>
        {
            ["global/airplane_mode_on"] = "0",
            ["global/device_name"] = Android.OS.Build.Model
        };

        internal static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        /// <summary>The phone's screen for what the OS shows (SMS, notifications, toasts, dialogs).</summary>
        public static TextWriter Out { get; set; } = Console.Out;

        /// <summary>The log (logcat).</summary>
        public static TextWriter Log { get; set; } = Console.Error;

        public static Assembly App { get; private set; }
        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }

        /// <summary>The app's private storage.</summary>
        public static string DataDir { get; private set; }

        /// <summary>The installed app's assets, assets/ beside its manifest as in an APK: where file:///android_asset/ points.</summary>
        public static string AssetsDir { get; private set; }

        public static Activity Foreground { get; private set; }

        /// <summary>The SIM cards inserted (SetSims), in slot order.</summary>
        public static List<SubscriptionInfo> Sims { get; } = new List<SubscriptionInfo> { new SubscriptionInfo(1, 0) };

        /// <summary>Signal bars, 0 (no service) to 4 (host knob).</summary>
        public static int SignalLevel { get; set; } = 4;

        /// <summary>Whether the app is exempt from battery optimizations (the user's answer, host knob).</summary>
        public static bool IgnoresBatteryOptimizations { get; set; }

        public static List<Sms> Outbox { get; } = new List<Sms>();

        /// <summary>The notifications shown, by id.</summary>
        public static SortedDictionary<int, Notification> Notifications { get; } = new SortedDictionary<int, Notification>();

        /// <summary>
        /// Installs the app anew: its code, its manifest (package, version) and its private storage. What the app had
        /// running (receivers, alarms, queued work, notifications, channels) is gone; the permission answers and the SIM
        /// count are those kept in the storage (none and one in a new one); the phone's settings and SMS outbox stay.
        /// </summary>
        public static void Install(Assembly app, string manifestPath, string dataDir)
        {
            lock (Receivers)
                Receivers.Clear();
            lock (Alarms)
                Alarms.Clear();
            lock (Work)
                Work.Clear();
            lock (Notifications)
                Notifications.Clear();
            lock (Channels)
                Channels.Clear();
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(manifestPath).Root;
            App = app;
            PackageName = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(android + "versionName");
            DataDir = Directory.CreateDirectory(dataDir).FullName;
            AssetsDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifestPath)), "assets");
            Load();
            // The plugins' requests are the phone's permission dialogs.
            CrossPermissions.Ask = p => Ask(p == PluginPermission.Sms ? "SEND_SMS" : "WRITE_EXTERNAL_STORAGE");
            EssentialsPermissions.Ask = t => Ask(Essentials.First(e => e.Value == t).Key);
            FormsPlatform.HeadlessPlatform.DeviceDialog = () => AskedPermissions().Length > 0;
            Application.Context = new Application();
            _alarmClock?.Dispose();
            // Alarms fire on the main thread when their time comes, once the app's UI runs.
            _alarmClock = new Timer(_ =>
            {
                if (Xamarin.Forms.Application.Current != null && DueAlarms(false).Count > 0)
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => _ = FireDueAlarms());
            }, null, 1000, 1000);
        }

        /// <summary>The file a file:///android_asset/ address names, else the address as it is.</summary>
        public static string AssetFile(string url) => url.StartsWith("file:///android_asset/") ? Path.Combine(AssetsDir, url.Substring(22)) : url;

        /// <summary>The phone's record of the app's permission answers and of the SIM count, kept in its storage.</summary>
        private static string StateFile => Path.Combine(DataDir, "phone-state.txt");

        private static void Load()
        {
            var lines = File.Exists(StateFile) ? File.ReadAllLines(StateFile) : new string[0];
            lock (Asked)
                Asked.Clear();
            lock (Granted)
                Granted.Clear();
            lock (CrossPermissions.Statuses)
                CrossPermissions.Statuses.Clear();
            lock (EssentialsPermissions.Statuses)
                EssentialsPermissions.Statuses.Clear();
            SetSims(1, false);
            foreach (var pair in lines.Select(l => l.Split('=')))
            {
                if (pair[0] == "sims")
                    SetSims(int.Parse(pair[1]), false);
                else
                    SetPermission(pair[0], pair[1] == "granted", false);
            }
        }

        private static void Save()
        {
            lock (Granted)
                File.WriteAllLines(StateFile, Granted.Select(g => $"{g.Key}={(g.Value ? "granted" : "denied")}").Append("sims=" + Sims.Count));
        }

        /// <summary>Puts count SIM cards in the phone (kept in the storage, unless it is being read).</summary>
        public static void SetSims(int count, bool save = true)
        {
            Sims.Clear();
            Sims.AddRange(Enumerable.Range(0, count).Select(i => new SubscriptionInfo(i + 1, i)));
            if (save)
                Save();
        }

        /// <summary>A folder of the app's storage (files, cache ...).</summary>
        internal static Java.IO.File Folder(string name) => new Java.IO.File(Directory.CreateDirectory(Path.Combine(DataDir, name)).FullName);

        /// <summary>Starts an activity as the launcher does: created, started, resumed.</summary>
        public static Activity Launch(Type activityType)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            Foreground = activity;
            _covering = null;
            activity.Start(null);
            return activity;
        }

        /// <summary>Sends BOOT_COMPLETED, as at the end of a start of the phone (the host's process and its alarms stay).</summary>
        public static Task Boot()
        {
            Out.WriteLine("[boot] " + Intent.ActionBootCompleted);
            return Broadcast(new Intent(Intent.ActionBootCompleted), Result.Ok);
        }

        #region Clock and alarms

        /// <summary>Milliseconds since boot: the time that passed, plus the time the clock was moved forward.</summary>
        public static long ElapsedRealtime => Uptime.ElapsedMilliseconds + Interlocked.Read(ref _skippedMs);

        /// <summary>
        /// Sets the wall clock. Moving it forward lets that time pass for the alarms. The local time zone becomes a
        /// fixed offset from UTC, so the clock stays within 14 hours of UTC.
        /// </summary>
        public static void SetClock(DateTime time)
        {
            var offset = TimeSpan.FromMinutes(Math.Ceiling((time - DateTime.UtcNow).TotalMinutes));
            if (offset.Duration() > TimeSpan.FromHours(14))
                throw new ArgumentOutOfRangeException(nameof(time), "The clock stays within 14 hours of UTC.");
            var forward = (long)(time - DateTime.Now).TotalMilliseconds;
            if (forward > 0)
                Interlocked.Add(ref _skippedMs, forward);
            var path = Path.Combine(Path.GetTempPath(), $"android-clock-{Environment.ProcessId}.tzif");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // TZif version 1: no transition, one local time type at this offset, named "DEV".
                writer.Write(Encoding.ASCII.GetBytes("TZif"));
                writer.Write(new byte[16]);
                foreach (var value in new[] { 0, 0, 0, 0, 1, 4, (int)offset.TotalSeconds })
                    writer.Write(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value)));
                writer.Write(new byte[] { 0, 0, (byte)'D', (byte)'E', (byte)'V', 0 });
            }
            Environment.SetEnvironmentVariable("TZ", path);
            TimeZoneInfo.ClearCachedData();
        }

        internal static void SetAlarm(long triggerAtMillis, PendingIntent operation)
        {
            lock (Alarms)
            {
                Alarms.RemoveAll(a => a.Operation == operation);
                Alarms.Add(new Alarm { At = triggerAtMillis, Operation = operation });
            }
        }

        /// <summary>The alarms set, with the local time each one is due.</summary>
        public static IEnumerable<string> PendingAlarms()
        {
            lock (Alarms)
                return Alarms.OrderBy(a => a.At)
                    .Select(a => $"{a.Operation.Intent} at {DateTime.Now.AddMilliseconds(a.At - ElapsedRealtime):ddd dd/MM HH:mm:ss}").ToList();
        }

        private static List<Alarm> DueAlarms(bool take)
        {
            lock (Alarms)
            {
                var due = Alarms.Where(a => a.At <= ElapsedRealtime).OrderBy(a => a.At).ToList();
                if (take)
                    Alarms.RemoveAll(due.Contains);
                return due;
            }
        }

        /// <summary>Fires the alarms whose time has come; ends when their receivers are done.</summary>
        public static async Task<int> FireDueAlarms()
        {
            var due = DueAlarms(true);
            foreach (var alarm in due)
            {
                Out.WriteLine($"[alarm] {alarm.Operation.Intent}");
                await alarm.Operation.Fire(Result.Ok);
            }
            return due.Count;
        }

        #endregion

        #region Broadcasts and app code

        internal static void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
                Receivers.Add((receiver, filter));
        }

        /// <summary>Delivers a broadcast to its receivers: the named one, or those registered or declared for its action.</summary>
        internal static async Task Broadcast(Intent intent, Result resultCode)
        {
            List<BroadcastReceiver> receivers;
            if (intent.Component != null)
            {
                receivers = new List<BroadcastReceiver> { (BroadcastReceiver)Activator.CreateInstance(intent.Component) };
            }
            else
            {
                lock (Receivers)
                    receivers = Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).Select(r => r.Receiver).ToList();
                receivers.AddRange(Declared(typeof(BroadcastReceiver), intent.Action).Select(t => (BroadcastReceiver)Activator.CreateInstance(t)));
            }
            foreach (var receiver in receivers)
            {
                receiver.ResultCode = resultCode;
                await Run(() => receiver.OnReceive(Application.Context, intent));
            }
        }

        /// <summary>The app's components of a kind whose manifest intent filter names the action.</summary>
        private static IEnumerable<Type> Declared(Type kind, string action) =>
            App.GetTypes().Where(t => kind.IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));

        /// <summary>
        /// Runs app code on the calling (main) thread; ends when it and the async void methods it started are done.
        /// What it lets escape goes to AndroidEnvironment.UnhandledExceptionRaiser, as on a device.
        /// </summary>
        internal static Task Run(Action code)
        {
            var tracker = new Tracker(SynchronizationContext.Current);
            SynchronizationContext.SetSynchronizationContext(tracker);
            try
            {
                code();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(tracker.Inner);
            }
            return tracker.Done;
        }

        private static void Crash(Exception exception)
        {
            if (!AndroidEnvironment.Raise(exception))
                Out.WriteLine($"[crash] {PackageName} stopped: {exception}");
        }

        /// <summary>Counts the async void methods started under it; their continuations run where they would have.</summary>
        private sealed class Tracker : SynchronizationContext
        {
            internal readonly SynchronizationContext Inner;
            private readonly TaskCompletionSource<bool> _done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            private int _operations;

            internal Tracker(SynchronizationContext inner) => Inner = inner;

            internal Task Done => Volatile.Read(ref _operations) == 0 ? Task.CompletedTask : _done.Task;

            public override void OperationStarted()
            {
                Interlocked.Increment(ref _operations);
                Inner?.OperationStarted();
            }

            public override void OperationCompleted()
            {
                Inner?.OperationCompleted();
                if (Interlocked.Decrement(ref _operations) == 0)
                    _done.TrySetResult(true);
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                void Guarded(object s)
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception e)
                    {
                        Crash(e);
                    }
                }

                if (Inner != null)
                    Inner.Post(Guarded, state);
                else
                    ThreadPool.QueueUserWorkItem(Guarded, state);
            }
        }

        internal static void StartActivity(Intent intent)
        {
            if (intent.Action == Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations && !IgnoresBatteryOptimizations)
                Out.WriteLine($"[system] Let {PackageName} run in the background? (grant battery / deny battery)");
            else
            {
                Out.WriteLine($"[activity] {intent}");
                if (_covering == null && Foreground != null)
                {
                    _covering = intent;
                    Foreground.Stop();
                }
            }
        }

        /// <summary>Another app's screen that an intent opened over the app's activity, until the back button.</summary>
        private static Intent _covering;

        /// <summary>The back button on another app's screen: the app's activity shows again. False when none covers it.</summary>
        public static bool Back()
        {
            if (_covering == null)
                return false;
            Out.WriteLine($"[activity] back from {_covering.Action} to {PackageName}");
            _covering = null;
            Foreground.Restart();
            return true;
        }

        #endregion

        #region Permissions and settings

        private static string FullName(string permission) =>
            permission.Contains('.') ? permission : "android.permission." + permission.ToUpperInvariant();

        /// <summary>The permissions plugin keeps the SMS and storage grants: these ask it.</summary>
        internal static PluginPermission? PluginGroup(string permission)
        {
            switch (permission.Substring(permission.LastIndexOf('.') + 1))
            {
                case "SEND_SMS":
                case "RECEIVE_SMS":
                case "READ_SMS":
                    return PluginPermission.Sms;
                case "READ_EXTERNAL_STORAGE":
                case "WRITE_EXTERNAL_STORAGE":
                    return PluginPermission.Storage;
                default:
                    return null;
            }
        }

        /// <summary>A permission never answered is denied, or granted with LANNOTIX_PERMISSIONS=granted (as the plugins').</summary>
        public static bool IsGranted(string permission)
        {
            permission = FullName(permission);
            var group = PluginGroup(permission);
            if (group != null)
                return CrossPermissions.Current.CheckPermissionStatusAsync(group.Value).Result == PluginStatus.Granted;
            lock (Granted)
                return Granted.TryGetValue(permission, out var granted) ? granted : Environment.GetEnvironmentVariable("LANNOTIX_PERMISSIONS") == "granted";
        }

        /// <summary>The user's answer for a permission: kept (unless the storage is being read), and given to the requests
        /// waiting for it.</summary>
        public static void SetPermission(string permission, bool granted, bool save = true)
        {
            permission = FullName(permission);
            var group = PluginGroup(permission);
            if (group != null)
                lock (CrossPermissions.Statuses)
                    CrossPermissions.Statuses[group.Value] = granted ? PluginStatus.Granted : PluginStatus.Denied;
            if (Essentials.TryGetValue(permission, out var type))
                lock (EssentialsPermissions.Statuses)
                    EssentialsPermissions.Statuses[type] = granted ? EssentialsStatus.Granted : EssentialsStatus.Denied;
            lock (Granted)
                Granted[permission] = granted;
            if (save)
                Save();
            List<PermissionRequest> answered;
            lock (Asked)
            {
                Asked.ForEach(r => r.Missing.Remove(permission));
                answered = Asked.Where(r => r.Missing.Count == 0).ToList();
                Asked.RemoveAll(answered.Contains);
            }
            answered.ForEach(Answer);
        }

        /// <summary>The permissions the app is waiting for the user to answer.</summary>
        public static string[] AskedPermissions()
        {
            lock (Asked)
                return Asked.SelectMany(r => r.Missing).Distinct().ToArray();
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Request(new PermissionRequest { Activity = activity, Permissions = permissions.Select(FullName).ToArray(), RequestCode = requestCode });

        /// <summary>A plugin's request (Plugin.Permissions, Xamarin.Essentials): the same dialog; ends when the user has answered.</summary>
        private static Task Ask(string permission)
        {
            var request = new PermissionRequest { Permissions = new[] { FullName(permission) } };
            Request(request);
            return request.Answered.Task;
        }

        private static void Request(PermissionRequest request)
        {
            request.Missing.UnionWith(request.Permissions.Where(p => !IsGranted(p)));
            if (request.Missing.Count == 0)
            {
                Answer(request);
                return;
            }
            lock (Asked)
                Asked.Add(request);
            Out.WriteLine($"[permission] {PackageName} asks for {string.Join(", ", request.Missing)} (grant / deny)");
        }

        private static void Answer(PermissionRequest request)
        {
            var results = request.Permissions.Select(p => IsGranted(p) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied).ToArray();
            if (request.Activity != null)
                Run(() => request.Activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, results));
            request.Answered.TrySetResult(true);
        }

        internal static string Setting(string table, string name)
        {
            lock (SettingValues)
                return SettingValues.TryGetValue(table + "/" + name, out var value) ? value : null;
        }

        /// <summary>Sets a value of Settings.System, .Secure or .Global (table "system", "secure", "global").</summary>
        public static void SetSetting(string table, string name, string value)
        {
            lock (SettingValues)
                SettingValues[table + "/" + name] = value;
        }

        #endregion

        #region Work and push

        internal static void Enqueue(string name, ExistingPeriodicWorkPolicy policy, PeriodicWorkRequest request)
        {
            lock (Work)
            {
                if (policy == ExistingPeriodicWorkPolicy.Keep && Work.ContainsKey(name))
                    return;
                Work[name] = request;
            }
            Out.WriteLine($"[work] {name} queued: {request.Worker.Name} every {request.Interval} {request.Unit}");
            RunFirstPeriod(name, request);
        }

        /// <summary>WorkManager runs a periodic work's first period as soon as it is queued.</summary>
        private static async void RunFirstPeriod(string name, PeriodicWorkRequest request) => await RunWork(name, request);

        public static IEnumerable<string> QueuedWork()
        {
            lock (Work)
                return Work.Select(w => $"{w.Key}: {w.Value.Worker.Name} every {w.Value.Interval} {w.Value.Unit}").ToList();
        }

        /// <summary>Runs each queued work once on a background thread, as WorkManager does; periodic work stays queued.</summary>
        public static async Task RunQueuedWork()
        {
            KeyValuePair<string, PeriodicWorkRequest>[] queued;
            lock (Work)
                queued = Work.ToArray();
            foreach (var work in queued)
                await RunWork(work.Key, work.Value);
        }

        /// <summary>Runs one period of the work on a background thread.</summary>
        private static async Task RunWork(string name, PeriodicWorkRequest request)
        {
            var worker = (Worker)Activator.CreateInstance(request.Worker, Application.Context, new WorkerParameters());
            var result = await Task.Run(() => worker.DoWork());
            Out.WriteLine($"[work] {name}: {result}");
        }

        /// <summary>Firebase hands the app a new registration token.</summary>
        public static Task NewToken(string token) => Messaging(s => s.OnNewToken(token));

        /// <summary>Firebase delivers a data message.</summary>
        public static Task PushMessage(IDictionary<string, string> data) => Messaging(s => s.OnMessageReceived(new RemoteMessage(data)));

        private static Task Messaging(Action<FirebaseMessagingService> call)
        {
            var service = (FirebaseMessagingService)Activator.CreateInstance(Declared(typeof(FirebaseMessagingService), MessagingEvent).Single());
            return Run(() => call(service));
        }

        #endregion

        #region Radio

        /// <summary>The radio sends an SMS: kept in the outbox, printed, and its SENT intents answered as the network does.</summary>
        internal static void Transmit(int subscriptionId, string to, IList<string> parts, IList<PendingIntent> sent, IList<PendingIntent> delivered)
        {
            if (!IsGranted("SEND_SMS"))
                throw new Java.Lang.SecurityException($"Sending SMS message: {PackageName} does not have android.permission.SEND_SMS.");
            if (string.IsNullOrEmpty(to))
                throw new ArgumentException("Invalid destinationAddress");
            var sim = Sims.FirstOrDefault(s => s.SubscriptionId == subscriptionId);
            var sms = new Sms
            {
                To = to, Text = string.Concat(parts), Parts = parts.Count, Sim = sim?.SimSlotIndex + 1 ?? 0, Time = DateTime.Now,
                SentIntents = sent?.Where(p => p != null).ToList(), DeliveryIntents = delivered?.Where(p => p != null).ToList()
            };
            lock (Outbox)
            {
                sms.Number = Outbox.Count + 1;
                Outbox.Add(sms);
            }
            Out.WriteLine("[sms] " + sms);
            var code = Setting("global", "airplane_mode_on") == "1" ? (int)SmsResultError.RadioOff
                : sim == null || SignalLevel == 0 ? (int)SmsResultError.NoService : (int)Result.Ok;
            _ = ReportSent(sms.Number, code);
        }

        /// <summary>The network's report that SMS number left (Result.Ok) or failed (an SmsResultError): its SENT intents are broadcast.</summary>
        public static Task ReportSent(int number, int resultCode)
        {
            var sms = Outbox[number - 1];
            sms.Sent = resultCode == (int)Result.Ok ? "sent" : ((SmsResultError)resultCode).ToString();
            return Task.WhenAll((sms.SentIntents ?? new List<PendingIntent>()).Select(p => p.Fire((Result)resultCode)));
        }

        /// <summary>The delivery report of SMS number: its DELIVERED intents are broadcast.</summary>
        public static Task ReportDelivered(int number)
        {
            var sms = Outbox[number - 1];
            sms.Delivered = true;
            return Task.WhenAll((sms.DeliveryIntents ?? new List<PendingIntent>()).Select(p => p.Fire(Result.Ok)));
        }

        #endregion

        private sealed class Alarm
        {
            public long At;
            public PendingIntent Operation;
        }

        private sealed class PermissionRequest
        {
            public Activity Activity;
            public string[] Permissions;
            public int RequestCode;
            public readonly HashSet<string> Missing = new HashSet<string>();
            public readonly TaskCompletionSource<bool> Answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }
    }

    /// <summary>An SMS of the outbox.</summary>
    public sealed class Sms
    {
        public int Number { get; internal set; }
        public string To { get; internal set; }
        public string Text { get; internal set; }
        public int Parts { get; internal set; }

        /// <summary>The SIM it left from (1 for the first slot), 0 when there was none.</summary>
        public int Sim { get; internal set; }

        public DateTime Time { get; internal set; }
        public string Sent { get; internal set; } = "pending";
        public bool Delivered { get; internal set; }
        internal IList<PendingIntent> SentIntents;
        internal IList<PendingIntent> DeliveryIntents;

        public override string ToString() =>
            $"#{Number} {Time:dd/MM HH:mm} to {To} (SIM {Sim}, {Parts} part(s)) {Sent}{(Delivered ? ", delivered" : "")}: {Text}";
    }
}
