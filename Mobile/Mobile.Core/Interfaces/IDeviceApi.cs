using System.Threading.Tasks;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// What the device offers to the shared code.
    /// </summary>
    public interface IDeviceApi
    {
        string Platform { get; }
        /// <summary>The app's version.</summary>
        string Version { get; }
        void OpenUrl(string url, bool external = false);
        void Mail(string to, string subject, string body, bool isHtml);
        void Map(string address, string label);
        void Phone(string number);
        void Text(string number, string message);
        void LikeFacebookPage(string url);
        void RateApp();
        Task OpenSettings();
        Task OpenNotificationSettings();
        /// <summary>Base path of the local web assets.</summary>
        string GetAssetPath();
        /// <summary>Sets the screen brightness (0..1) and returns the previous one.</summary>
        float SetBrightness(float value);
        bool IsBatteryOptimized();
        bool HasBatteryPage();
        void DisableBatteryOptimization();
        void SetBatterySetting();
    }
}
