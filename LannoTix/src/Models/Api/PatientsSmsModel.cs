/*
 * Reports a patient count and a count of patients with a mobile number.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PatientsSmsModel
    {
        [JsonProperty(PropertyName = "a")]
        public int PatientsCount { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int PatientsWithMobile { get; set; }
    }
}
