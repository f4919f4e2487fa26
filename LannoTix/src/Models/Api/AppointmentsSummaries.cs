/*
 * Pairs a collection of per-patient appointment summaries with a collection of office physicians,
 * under the JSON keys "a" and "b".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class AppointmentsSummaries
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<PatientAppointmentSummary> Summaries { get; set; }
        [JsonProperty(PropertyName = "b")]
        public IEnumerable<OfficePhysician> Physicians { get; set; }
    }
}
