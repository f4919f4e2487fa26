// Stand-in for a Xamarin.Forms platform renderer (what Forms.Init and the platform's LoadApplication do on Android or WPF):
// platform services with a main-thread queue, timers, named sizes, device info, system resources and the properties store.
// No native views: pages appear and disappear as the platform would show them, and Screen reads them as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    public static class HeadlessPlatform
    {
        static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
        static readonly AutoResetEvent Posted = new AutoResetEvent(false);
        static readonly List<TimerEntry> Timers = new List<TimerEntry>();
        static readonly MainContext Context = new MainContext();
        static List<Page> _shown = new List<Page>();
        static Thread _mainThread;
        static int _httpRequests;
        static bool _initialized;

        /// <summary>Alerts and action sheets waiting for the user's answer, the last one on top.</summary>
        internal static readonly List<object> Dialogs = new List<object>();

        /// <summary>Errors and platform events (opened links, quit) shown once under the next screen.</summary>
        internal static readonly ConcurrentQueue<string> Notices = new ConcurrentQueue<string>();

        /// <summary>Whether the device shows a dialog of its own (a permission request) that waits for the user.</summary>
        public static Func<bool> DeviceDialog { get; set; }

        /// <summary>How long RunUntilIdle waits at most for work in progress.</summary>
        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public static void Init(string runtimePlatform)
        {
            _mainThread = Thread.CurrentThread;
            var desktop = runtimePlatform == Device.WPF;
            Device.PlatformServices = new Services(runtimePlatform);
            Device.Info = new ScreenInfo(desktop ? new Size(1280, 800) : new Size(411, 731));
            Device.SetIdiom(desktop ? TargetIdiom.Desktop : TargetIdiom.Phone);
            // The device's locale: the practices the programs serve are French.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            if (_initialized)
                return;
            _initialized = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(Context, Page.AlertSignalName, (p, a) => Dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Context, Page.ActionSheetSignalName, (p, a) => Dialogs.Add(a));
            DiagnosticListener.AllListeners.Subscribe(new HttpCounter());
        }

        public static void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            Dialogs.Clear();
            // A new main page replaces the window's content, modal pages included, as the platforms do.
            application.PropertyChanged += (s, e) =>
            {
                while (e.PropertyName == nameof(Application.MainPage) && application.NavigationProxy.ModalStack.Count > 0)
                    application.NavigationProxy.PopModalAsync(false);
            };
            // Views added later get their native views (and so take part in layout) as they join the window.
            application.DescendantAdded += (s, e) => Enable(e.Element);
            Invoke(() =>
            {
                application.SendStart();
                UpdatePages();
            });
        }

        public static void RunUntilIdle() => Pump(null, TimeSpan.Zero);

        /// <summary>Lets time pass for timers and background work, then runs until idle.</summary>
        public static void Wait(TimeSpan time)
        {
            Pump(null, time);
            RunUntilIdle();
        }

        /// <summary>Runs a piece of input on the main thread, then runs until it is done or waits for the user.</summary>
        internal static void Execute(Func<Task> input)
        {
            Task task = null;
            Invoke(() => task = input());
            Pump(() => !task.IsCompleted, TimeSpan.Zero);
            if (task.IsFaulted)
                throw task.Exception.InnerException;
            task.ContinueWith(t => Notices.Enqueue("Error: " + t.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Runs an action on the main thread with its synchronization context, as the platform's UI thread would.</summary>
        internal static void Invoke(Action action)
        {
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Context);
            _mainThread = Thread.CurrentThread;
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        static void Pump(Func<bool> busy, TimeSpan minimum)
        {
            Invoke(() =>
            {
                var total = Stopwatch.StartNew();
                var quiet = Stopwatch.StartNew();
                while (total.Elapsed < IdleTimeout || total.Elapsed < minimum)
                {
                    UpdatePages();
                    if (Queue.TryDequeue(out var action))
                    {
                        Run(action);
                        quiet.Restart();
                        continue;
                    }
                    if (RunDueTimers())
                        continue;
                    if (total.Elapsed >= minimum)
                    {
                        var working = Context.Operations > 0 || busy?.Invoke() == true;
                        var settled = quiet.ElapsedMilliseconds >= (Dialogs.Count > 0 ? 100 : 150);
                        if (settled && (Dialogs.Count > 0 || DeviceDialog?.Invoke() == true || (!working && _httpRequests == 0 && ThreadPool.PendingWorkItemCount == 0)))
                            break;
                        if (_httpRequests == 0 && quiet.Elapsed >= TimeSpan.FromSeconds(5))
                            break;
                    }
                    Posted.WaitOne(10);
                }
                UpdatePages();
            });
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Notices.Enqueue("Error: " + e);
            }
        }

        internal static void Post(Action action)
        {
            Queue.Enqueue(action);
            Posted.Set();
        }

        static bool RunDueTimers()
        {
            TimerEntry[] due;
            lock (Timers)
            {
                due = Timers.Where(t => t.Due <= DateTime.UtcNow).ToArray();
                Timers.RemoveAll(due.Contains);
            }
            foreach (var timer in due)
            {
                var again = false;
                Run(() => again = timer.Callback());
                if (!again)
                    continue;
                timer.Due = DateTime.UtcNow + timer.Interval;
                lock (Timers)
                    Timers.Add(timer);
            }
            return due.Length > 0;
        }

        /// <summary>The pages shown, from the window's root (top modal page or main page) to the innermost child.</summary>
        internal static List<Page> Chain()
        {
            var chain = new List<Page>();
            var app = Application.Current;
            var modals = app?.NavigationProxy.ModalStack;
            var page = modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }

        /// <summary>Sends Appearing/Disappearing as the shown pages change and lays the window's root out at the screen size,
        /// as a renderer does when it shows a page (Forms itself lays out again what changes later).</summary>
        static void UpdatePages()
        {
            var chain = Chain();
            if (chain.SequenceEqual(_shown))
                return;
            var old = _shown;
            _shown = chain;
            foreach (var page in Enumerable.Reverse(old).Where(p => !chain.Contains(p)))
                Run(page.SendDisappearing);
            foreach (var page in chain.Where(p => !old.Contains(p)))
            {
                Enable(page);
                Run(page.SendAppearing);
            }
            var screen = new Rectangle(Point.Zero, Device.Info.ScaledScreenSize);
            if (chain.Count > 0)
                Run(() =>
                {
                    if (chain[0].Bounds == screen)
                        chain[0].ForceLayout();
                    else
                        chain[0].Layout(screen);
                });
        }

        /// <summary>Gives an element and the views under it their native views, as a renderer does for what it shows.</summary>
        static void Enable(Element e)
        {
            if (e is VisualElement v)
                v.IsPlatformEnabled = true;
            foreach (var child in e.LogicalChildren)
                Enable(child);
        }

        sealed class MainContext : SynchronizationContext
        {
            internal int Operations;

            public override void Post(SendOrPostCallback d, object state) => HeadlessPlatform.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref Operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
        }

        /// <summary>Counts HTTP requests in flight, so that waiting for a server counts as work in progress.</summary>
        sealed class HttpCounter : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }

            public void OnNext(KeyValuePair<string, object> e) =>
                Interlocked.Add(ref _httpRequests, e.Key == "System.Net.Http.Request" ? 1 : -1);

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        sealed class TimerEntry
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        sealed class Services : IPlatformServices
        {
            static readonly HttpClient Http = new HttpClient();
            readonly string _platform;

            public Services(string platform) => _platform = platform;

            public bool IsInvokeRequired => Thread.CurrentThread != _mainThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => _platform;
            public void BeginInvokeOnMainThread(Action action) => Post(action);
            public Ticker CreateTicker() => new InstantTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => GetHash(input);
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();
            public void OpenUriAction(Uri uri) => Notices.Enqueue("Opened: " + uri);
            public void QuitApplication() => Notices.Enqueue("Application quit");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                lock (Timers)
                    Timers.Add(new TimerEntry { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Posted.Set();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small:
                    case NamedSize.Caption: return 12;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Header: return 20;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }

            // No native view to measure: a line of text, 8 units a character.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 8 * (Screen.Text(view)?.Length ?? 5)), 20));
        }

        /// <summary>Animations finish at once, as on a platform with animations turned off.</summary>
        sealed class InstantTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() => Post(SendFinish);
            protected override void DisableTimer() { }
        }

        sealed class ScreenInfo : DeviceInfo
        {
            readonly Size _size;

            public ScreenInfo(Size size) => _size = size;

            public override Size PixelScreenSize => _size;
            public override Size ScaledScreenSize => _size;
            public override double ScalingFactor => 1;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                var resources = new ResourceDictionary();
                foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                             Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                    resources[key] = new Style(typeof(Label));
                return resources;
            }
        }

        /// <summary>The application's own storage folder, under the user's local app data.</summary>
        static string Folder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                "FormsPlatform", Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Application.Properties, kept as the platforms keep them: a serialized dictionary in the app's storage.</summary>
        sealed class PropertiesStore : IDeserializer
        {
            static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            string File => Path.Combine(Folder(), "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!System.IO.File.Exists(File))
                    return Task.FromResult<IDictionary<string, object>>(null);
                using (var stream = System.IO.File.OpenRead(File))
                    return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(stream));
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                using (var stream = System.IO.File.Create(File))
                    Serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                return Task.CompletedTask;
            }
        }

        sealed class Store : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Folder(), path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult<DateTimeOffset>(File.GetLastWriteTimeUtc(Full(path)));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.None);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
