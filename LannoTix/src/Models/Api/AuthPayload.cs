/*
 * Describes the calling app and device for authentication: app type, version name, device model,
 * user name and domain, all copied from IAppInfo.
 */
using LannoTix.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class AuthPayload
    {
        public AuthPayload()
        {
        }
        public AuthPayload(IAppInfo appInfo)
        {
            AppType = appInfo.AppType;
            Version = appInfo.VersionName;
            Model = appInfo.DeviceModel;
            UserName = appInfo.DeviceUserName;
            DomainName = appInfo.DeviceDomainName;

            // Prefixes the user name with the domain, as DOMAIN/user, only when both are non-empty
            // and neither the user name nor the model already contains the domain. For example,
            // domain CORP, user user1 and model PC1 give CORP/user1.
            if (!string.IsNullOrEmpty(DomainName) &&
                !string.IsNullOrEmpty(UserName) &&
                !UserName.Contains(DomainName) &&
                !Model.Contains(DomainName))
                UserName = DomainName + "/" + UserName;
        }

        [JsonProperty(PropertyName = "a")]
        public AppType AppType { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Model { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string UserName { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string DomainName { get; set; }
    }
}
