/*
 * Holds agent state serialized under short JSON keys: a running flag, a user name and a database
 * version. FileName names the settings file.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Local
{
    public class AgentSettings
    {
        public const string FileName = "AgentSettings.ini";

        [JsonProperty(PropertyName = "iar")]
        public bool IsApplicationRunning { get; set; }

        [JsonProperty(PropertyName = "u")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "d")]
        public int DatabaseVersion { get; set; }
    }
}
