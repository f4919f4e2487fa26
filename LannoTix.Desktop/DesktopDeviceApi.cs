/*
 * Turns the shared device calls into URIs that the system opens: mailto:, tel:, sms: and an
 * OpenStreetMap search. The settings, battery and brightness calls change nothing and return fixed
 * values. RateApp throws.
 */
using System;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace LannoTix.Desktop
{
    /// <summary>
    /// What the desktop offers to the shared code: links, mail, maps and calls go to the system's handlers.
    /// A computer has no brightness, battery or store page to open.
    /// </summary>
    public class DesktopDeviceApi : IDeviceApi
    {
        public static readonly string AppVersion = typeof(DesktopDeviceApi).Assembly.GetName().Version.ToString(3);

        public string Platform => Device.RuntimePlatform;

        public string Version => AppVersion;

        public void OpenUrl(string url, bool external = false) => Device.OpenUri(new Uri(url));

        /// <summary>
        /// Subject and body are escaped, and null becomes empty: subject "a b" becomes "a%20b".
        /// </summary>
        public void Mail(string to, string subject, string body, bool isHtml) =>
            OpenUrl($"mailto:{to}?subject={Uri.EscapeDataString(subject ?? "")}&body={Uri.EscapeDataString(body ?? "")}");

        public void Map(string address, string label) => OpenUrl("https://www.openstreetmap.org/search?query=" + Uri.EscapeDataString(address));

        public void Phone(string number) => OpenUrl("tel:" + number);

        public void Text(string number, string message) => OpenUrl($"sms:{number}?body={Uri.EscapeDataString(message ?? "")}");

        public void LikeFacebookPage(string url) => OpenUrl(url);

        /// <summary>
        /// This always throws, so shared code must not call it on the desktop.
        /// </summary>
        public void RateApp() => throw new NotSupportedException("The desktop program has no store page.");

        public Task OpenSettings() => Task.CompletedTask;

        public Task OpenNotificationSettings() => Task.CompletedTask;

        public string GetAssetPath() => AppContext.BaseDirectory;

        /// <summary>
        /// Nothing is changed, and 1 is returned whatever value is asked for.
        /// </summary>
        public float SetBrightness(float value) => 1f;

        public bool IsBatteryOptimized() => false;

        public bool HasBatteryPage() => false;

        public void DisableBatteryOptimization()
        {
        }

        public void SetBatterySetting()
        {
        }
    }
}
