/*
 * Reports progress through a set of data files, as the current index against the total, together
 * with a SoftwareSource value.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api.Bridge
{
    public class DataFileModel
    {
        [JsonProperty(PropertyName = "a")]
        public int TotalFiles { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int CurrentFile { get; set; }
        [JsonProperty(PropertyName = "c")]
        public Models.Bridge.SoftwareSource SoftwareSource { get; set; }
    }
}
