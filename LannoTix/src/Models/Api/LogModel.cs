/*
 * Carries client-side diagnostics as JSON with short keys. LogModel wraps one text payload, and
 * MobileExceptionReport records an exception's message, stack trace and type name together with
 * the device platform, app version and user name.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class LogModel
    {
        [JsonProperty(PropertyName = "a")]
        public string Payload { get; set; }
    }

    public class MobileExceptionReport
    {
        /// <summary>
        /// Fills only what it is given. On a null exception it returns before setting anything, so
        /// platform, version and user name stay null as well.
        /// </summary>
        public MobileExceptionReport(System.Exception e, string platform, string version, string username)
        {
            if (e == null) return;
            Message = e.Message;
            StackTrace = e.StackTrace;
            // Full type name, for example System.InvalidOperationException.
            Type = e.GetType().ToString();
            Platform = platform;
            Version = version;
            Username = username;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so device, version and user name are
        /// filled even when e is null; the exception fields are added after.
        /// </summary>
        public MobileExceptionReport(System.Exception e) : this()
        {
            if (e == null) return;
            Message = e.Message;
            StackTrace = e.StackTrace;
            Type = e.GetType().ToString();
        }

        public MobileExceptionReport()
        {
            var device = Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>();
            // Falls back to "Idiom not found" when resolution yields no device, in which case
            // Version is null.
            var platform = device?.Platform ?? "Idiom not found";
            var version = device?.Version;
            // The suffix is also appended to the fallback, giving "Idiom not found SMS".
            if (AppConfig.IsSmsApp) platform += " SMS";
            Platform = platform;
            Version = version;
            Username = Local.UserSettings.GetUserName();
        }

        /// <summary>
        /// No constructor sets Id, so it stays 0 unless assigned.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "s")]
        public string StackTrace { get; set; }

        [JsonProperty(PropertyName = "t")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "p")]
        public string Platform { get; set; }

        [JsonProperty(PropertyName = "v")]
        public string Version { get; set; }

        [JsonProperty(PropertyName = "u")]
        public string Username { get; set; }
    }
}
