// Stand-in for Android.Content (Mono.Android): contexts, intents, broadcast receivers, the package manager and
// resources, over the device kept by Android.Host.Phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string TelephonySubscriptionService = "telephony_subscription_service";

        private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>
        {
            [AlarmService] = new Android.App.AlarmManager(),
            [ConnectivityService] = new Android.Net.ConnectivityManager(),
            [NotificationService] = new Android.App.NotificationManager(),
            [PowerService] = new Android.OS.PowerManager(),
            [TelephonyService] = new Android.Telephony.TelephonyManager(),
            [TelephonySubscriptionService] = new Android.Telephony.SubscriptionManager()
        };

        private static readonly PackageManager Packages = new PackageManager();
        private static readonly ContentResolver Resolver = new ContentResolver();
        private static readonly Resources DeviceResources = new Resources();

        public string PackageName => Phone.PackageName;
        public Context ApplicationContext => Android.App.Application.Context;
        public PackageManager PackageManager => Packages;
        public ContentResolver ContentResolver => Resolver;
        public Resources Resources => DeviceResources;

        /// <summary>The app's private files folder.</summary>
        public Java.IO.File FilesDir => Phone.Folder("files");

        public Java.Lang.Object GetSystemService(string name) => Services.TryGetValue(name, out var service) ? service : null;

        /// <summary>
        /// This method always returns null, whereas Android returns the current sticky broadcast
        /// that matches the filter, if there is one.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Phone.Register(receiver, filter);
            return null;
        }

        public void StartActivity(Intent intent) => Phone.StartActivity(intent);

        public Permission CheckSelfPermission(string permission) => Phone.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>A preferences file of the app's storage; the same name gives the same instance.</summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            var file = Path.Combine(Phone.Folder("shared_prefs").AbsolutePath, name + ".xml");
            lock (Preferences)
            {
                if (!Preferences.TryGetValue(file, out var preferences))
                    Preferences[file] = preferences = new SharedPreferences(file);
                return preferences;
            }
        }

        private static readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }

    /// <summary>Kept as Android keeps them: a map of typed values in shared_prefs/NAME.xml.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _file;
        private readonly Dictionary<string, XElement> _values;

        internal SharedPreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? XDocument.Load(file).Root.Elements().ToDictionary(e => (string)e.Attribute("name")) : new Dictionary<string, XElement>();
        }

        public int GetInt(string key, int defValue) => Read(key, "int", int.Parse, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, "boolean", bool.Parse, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private T Read<T>(string key, string type, Func<string, T> parse, T defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) && value.Name == type ? parse((string)value.Attribute("value")) : defValue;
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferences;
            private readonly List<XElement> _changes = new List<XElement>();

            internal Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutInt(string key, int value) => Put("int", key, value.ToString());
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put("boolean", key, value ? "true" : "false");

            private ISharedPreferencesEditor Put(string type, string key, string value)
            {
                _changes.Add(new XElement(type, new XAttribute("name", key), new XAttribute("value", value)));
                return this;
            }

            /// <summary>Commits the changes in memory and writes the file.</summary>
            public void Apply()
            {
                lock (_preferences._values)
                {
                    _changes.ForEach(c => _preferences._values[(string)c.Attribute("name")] = c);
                    new XDocument(new XElement("map", _preferences._values.Values)).Save(_preferences._file);
                }
            }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>An explicit intent for one of the app's components.</summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        internal Type Component { get; }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        /// <summary>Same action, data and component (extras do not count), as Intent.filterEquals.</summary>
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Component == other.Component && Data?.ToString() == other.Data?.ToString();

        public override string ToString() =>
            "Intent { " + string.Join(" ", new[] { Action == null ? null : "act=" + Action, Data == null ? null : "dat=" + Data, Type == null ? null : "typ=" + Type,
                Component == null ? null : "cmp=" + Component.Name, _extras.Count == 0 ? null : "extras=" + string.Join(", ", _extras) }
                .Where(s => s != null)) + " }";
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        internal List<string> Actions { get; } = new List<string>();
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        /// <summary>The result the sender of the broadcast set (e.g. an SMS's sending result).</summary>
        public Android.App.Result ResultCode { get; set; }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public partial class ContentValues : Java.Lang.Object
    {
    }

    /// <summary>Access to the system's content (the settings tables are read through it).</summary>
    public partial class ContentResolver : Java.Lang.Object
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>Only the app itself is installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != Phone.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = Phone.VersionName };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>The phone's screen: 1080 x 2400 pixels at density 2.75.</summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 2400, Density = 2.75f };
    }
}
