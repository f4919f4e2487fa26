// Stand-in for Android.OS, Android.Provider, Android.Runtime, Android.Net, Android.Util and Android.Media
// (Mono.Android): the device's build, clock, power, settings, network, log and sound.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Plugin.Connectivity;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        Kitkat = 19,
        M = 23,
        O = 26,
        Tiramisu = 33
    }

    /// <summary>The phone is an Android 13 emulator image.</summary>
    public static class Build
    {
        public static readonly string Manufacturer = "Google";
        public static readonly string Brand = "google";
        public static readonly string Product = "sdk_gphone64_x86_64";
        public static readonly string Model = "sdk_gphone64_x86_64";

        public static class VERSION
        {
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Tiramisu;
            public static readonly string Release = "13";
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => Phone.ElapsedRealtime;
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsIgnoringBatteryOptimizations(string packageName) => packageName == Phone.PackageName && Phone.IgnoresBatteryOptimizations;
    }
}

namespace Android.Provider
{
    /// <summary>The system settings tables, kept by the device (Android.Host.Phone.SetSetting).</summary>
    public static class Settings
    {
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";

        /// <summary>
        /// A missing setting throws KeyNotFoundException and a value that is not an integer throws
        /// FormatException from int.Parse, whereas Android's Settings GetInt throws
        /// Settings.SettingNotFoundException in both cases.
        /// </summary>
        private static int Int(string table, string name)
        {
            var value = Phone.Setting(table, name);
            if (value == null)
                throw new KeyNotFoundException("Setting not found: " + name);
            return int.Parse(value);
        }

        public static class Secure
        {
            public static string GetString(ContentResolver resolver, string name) => Phone.Setting("secure", name);
        }

        public static class Global
        {
            public const string AirplaneModeOn = "airplane_mode_on";

            public static string GetString(ContentResolver resolver, string name) => Phone.Setting("global", name);

            public static int GetInt(ContentResolver resolver, string name) => Int("global", name);
        }

        public static class System
        {
            public static int GetInt(ContentResolver resolver, string name) => Int("system", name);
        }
    }
}

namespace Android.Runtime
{
    public static class AndroidEnvironment
    {
        /// <summary>Raised for an exception that app code let escape to the OS; unhandled, it stops the app.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public static class ResourceIdManager
    {
        /// <summary>Fixes up library resource ids at start; the host's ids are final already.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _text;
    }

    /// <summary>The phone's network is the one the connectivity plugin sees.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => CrossConnectivity.Current.IsConnected ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// This method only writes the line to Phone.Log and always returns 0, whereas Android's
        /// Log.d returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            Phone.Log.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private Android.Net.Uri _uri;

        /// <summary>
        /// Create never returns null here, unlike Android's MediaPlayer.create, which gives null
        /// when the player cannot be created. Start only prints the URI to Phone.Out and plays
        /// nothing.
        /// </summary>
        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => new MediaPlayer { _uri = uri };

        public void Start() => Phone.Out.WriteLine($"[sound] {_uri}");
    }

    public enum AudioContentType
    {
        Sonification = 4
    }

    public enum AudioUsageKind
    {
        Notification = 5
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes _attributes = new AudioAttributes();

            public Builder SetContentType(AudioContentType contentType)
            {
                _attributes.ContentType = contentType;
                return this;
            }

            public Builder SetUsage(AudioUsageKind usage)
            {
                _attributes.Usage = usage;
                return this;
            }

            public AudioAttributes Build() => _attributes;
        }
    }
}
