/*
 * Serves the shared device interface on Android by building an intent for each request and
 * starting it from the application context. Every field is static, so all instances share the
 * package name and version stored by SetAppId, and the brightness value; the package name fills
 * the package:, market: and battery calls.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Mobile.Core.Interfaces;
using AndroidSettings = Android.Provider.Settings;
using Uri = Android.Net.Uri;

namespace Mobile.Forms.Android
{
    /// <summary>
    /// The device's services for the shared code: other apps are reached through intents, the battery state
    /// through the PowerManager. SetAppId must run first, at the start of the app.
    /// </summary>
    public class AndroidDeviceApi : IDeviceApi
    {
        private static string _packageName;
        private static string _versionName;
        private static float _brightness = -1;

        /// <summary>
        /// Before this runs the package name is null, so package: urls carry no package and Version
        /// is null.
        /// </summary>
        public static void SetAppId(string packageName, PackageManager packageManager, string versionName)
        {
            _packageName = packageName;
            _versionName = versionName;
        }

        public string Platform => "Android";

        public string Version => _versionName;

        private static void Start(Intent intent) => Application.Context.StartActivity(intent);

        /// <summary>
        /// A package: uri points a settings screen at this app.
        /// </summary>
        private static Intent ForApp(string action) => new Intent(action, Uri.Parse("package:" + _packageName));

        public void OpenUrl(string url, bool external = false) => Start(new Intent(Intent.ActionView, Uri.Parse(url)));

        public void Mail(string to, string subject, string body, bool isHtml) =>
            Start(new Intent(Intent.ActionSendto, Uri.Parse("mailto:" + to)).PutExtra(Intent.ExtraSubject, subject).PutExtra(Intent.ExtraText, body));

        /// <summary>
        /// Address and label, the label in parentheses, are escaped together as the query of a geo
        /// uri centred on 0,0.
        /// </summary>
        public void Map(string address, string label) =>
            Start(new Intent(Intent.ActionView, Uri.Parse("geo:0,0?q=" + System.Uri.EscapeDataString($"{address} ({label})"))));

        public void Phone(string number) => Start(new Intent(Intent.ActionDial, Uri.Parse("tel:" + number)));

        /// <summary>
        /// sms_body is the extra that messaging apps read for the prefilled text.
        /// </summary>
        public void Text(string number, string message) =>
            Start(new Intent(Intent.ActionSendto, Uri.Parse("smsto:" + number)).PutExtra("sms_body", message));

        public void LikeFacebookPage(string url) => OpenUrl(url, true);

        public void RateApp() => OpenUrl("market://details?id=" + _packageName, true);

        public Task OpenSettings()
        {
            // The returned task is already complete; the settings page opens on its own.
            Start(ForApp(AndroidSettings.ActionApplicationDetailsSettings));
            return Task.CompletedTask;
        }

        public Task OpenNotificationSettings()
        {
            Start(new Intent(AndroidSettings.ActionAppNotificationSettings).PutExtra(AndroidSettings.ExtraAppPackage, _packageName));
            return Task.CompletedTask;
        }

        public string GetAssetPath() => "file:///android_asset/";

        /// <summary>The window's brightness override; -1 follows the system.</summary>
        public float SetBrightness(float value)
        {
            // Only the stored value changes; the previous one, -1 before any call, is returned so
            // the caller can put it back.
            var previous = _brightness;
            _brightness = value;
            return previous;
        }

        /// <summary>
        /// Optimized means the system is not ignoring battery optimizations for this package.
        /// </summary>
        public bool IsBatteryOptimized() =>
            !((PowerManager)Application.Context.GetSystemService(Context.PowerService)).IsIgnoringBatteryOptimizations(_packageName);

        /// <summary>Battery optimization (Doze) and its settings page exist from Android 6.</summary>
        public bool HasBatteryPage() => Build.VERSION.SdkInt >= BuildVersionCodes.M;

        /// <summary>
        /// Asks the user directly to exempt this app, while SetBatterySetting opens the list of all
        /// apps.
        /// </summary>
        public void DisableBatteryOptimization() => Start(ForApp(AndroidSettings.ActionRequestIgnoreBatteryOptimizations));

        public void SetBatterySetting() => Start(new Intent(AndroidSettings.ActionIgnoreBatteryOptimizationSettings));
    }
}
