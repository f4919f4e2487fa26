/*
 * Holds the app's configuration: constants for the AppCenter keys, the mail pattern, the SMS texts
 * and the settings keys, a static SMS-app flag shared by all callers, and per-instance version and
 * device properties for IAppInfo.
 */
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using Xamarin.Forms;

namespace LannoTix
{
    public class AppConfig : IAppInfo
    {
        /// <summary>
        /// IsSmsApp is static and shared, while AppType is set per instance.
        /// </summary>
        public static bool IsSmsApp { get; set; }
        /// <summary>
        /// Nothing here assigns AppType, so a new instance keeps the enum's default value until a
        /// caller sets it.
        /// </summary>
        public AppType AppType { get; set; }
        /// <summary>
        /// IsNotSmsApp is computed on each read, so it always reflects the current IsSmsApp value.
        /// </summary>
        public static bool IsNotSmsApp => !IsSmsApp;

        public const string EffectBaseName = "MRK";

        public const string MailRegex = @"^[a-zA-Z0-9_\.-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,6}$";

        public const string AppCenterAndroidKey = "<app-center-android-key>";

        public const string AppCenterAndroidSmsKey = "<app-center-android-sms-key>";

        public const string AppCenterIosKey = "<app-center-ios-key>";

        /// <summary>
        /// The trailing slash matters, because relative endpoints resolve against it. Without it,
        /// the last path segment would be replaced.
        /// </summary>
        public static string BaseUrl => System.Environment.GetEnvironmentVariable("LANNOTIX_BASE_URL") ?? "https://appointments.example/";

        public string VersionName { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceUserName { get; set; }
        public string DeviceDomainName { get; set; }
        public string OsVersion { get; set; }
        public string Manufacturer { get; set; }

        public const string SmsTextIntroduction = "Bonjour, c'est votre kiné.";
        public const string ReminderSmsText = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
        public const string SuggestionSmsText = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
        public const string NoPhoneNumberFound = "Aucun numéro trouvé.";

        public const string ForcetolocalcolorKey = "ForceToLocalColor";
        public const string DontShowWarningKey = "dontShowWarning";
        /// <summary>
        /// App's constructor reads this count and writes it back one higher on each construction.
        /// </summary>
        public const string LaunchCountKey = "launchCount";
        public const int MaxRecurrence = 52;
        public const int RepositoryCacheDelay = 2;
    }
}
