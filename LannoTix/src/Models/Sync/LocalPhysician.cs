/*
 * Describes a physician as known locally: a string reference RefPS, a numeric RefPSId, last, first
 * and short names, and an IsReplacing flag, all under single-letter JSON names.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Sync
{
    public class LocalPhysician
    {
        [JsonProperty(PropertyName = "a")]
        public string RefPS { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int RefPSId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string ShortName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public bool IsReplacing { get; set; }
    }
}
