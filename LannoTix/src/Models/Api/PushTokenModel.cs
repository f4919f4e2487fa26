/*
 * Describes a device's push token together with the application and device type, push notification
 * type, app, model and OS versions, two reminder flags and an SMS trigger, each under a one-letter
 * JSON key.
 */
using LannoTix.Models.Enums;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PushTokenModel
    {
        [JsonProperty(PropertyName = "a")]
        public string Token { get; set; }
        [JsonProperty(PropertyName = "b")]
        public ApplicationType ApplicationType { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DeviceType DeviceType { get; set; }
        [JsonProperty(PropertyName = "d")]
        public PushNotificationType PushNotificationType { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string AppVersion { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string DeviceModel { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string OsVersion { get; set; }
        /// <summary>
        /// SendSmsReminder and SendOfficeReminder are independent flags, so either can be set
        /// without the other.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public bool SendSmsReminder { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool SendOfficeReminder { get; set; }
        [JsonProperty(PropertyName = "j")]
        public MobileSmsTrigger Trigger { get; set; }
    }
}
