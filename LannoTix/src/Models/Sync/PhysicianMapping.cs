/*
 * Pairs a LocalPhysician with an OfficePhysician and its own IsReplacing flag. LocalPhysicians is
 * left out of the JSON, so that list exists only in memory.
 */
using System.Collections.Generic;
using LannoTix.Models.Api;
using Newtonsoft.Json;

namespace LannoTix.Models.Sync
{
    public class PhysicianMapping
    {
        [JsonProperty(PropertyName = "a")]
        public LocalPhysician LocalPhysician { get; set; }

        [JsonProperty(PropertyName = "b")]
        public OfficePhysician OfficePhysician { get; set; }
        
        [JsonProperty(PropertyName = "c")]
        public bool IsReplacing { get; set; }
        
        [JsonIgnore]
        public List<LocalPhysician> LocalPhysicians { get; set; }
    }
}
