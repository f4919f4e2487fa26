/*
 * Wraps a batch of per-date check results with a conflict count and an end date held as a string,
 * all under single-letter JSON names.
 */
using System.Collections.Generic;
using LannoTix.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Models.Dto
{
    public class AppointmentCheckModel
    {
        [JsonProperty(PropertyName = "a")]
        public string EndDate { get; set; }

        [JsonProperty(PropertyName = "b")]
        public int NbConflicts { get; set; }

        [JsonProperty(PropertyName = "c")]
        public IEnumerable<AppointmentCheckDTO> Results { get; set; }

    }
}
