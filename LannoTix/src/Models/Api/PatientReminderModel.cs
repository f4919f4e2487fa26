/*
 * Carries options for a patient reminder request: a target Id, flags for children, office
 * appointments, copy mode, assets and duration display, and a mail address and signature, each
 * under a one-letter JSON key.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PatientReminderModel
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool IncludeChildren { get; set; }
        [JsonProperty(PropertyName = "c")]
        public bool IncludeOfficeAppointments { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool SetAsCopy { get; set; }
        [JsonProperty(PropertyName = "e")]
        public bool IncludeAssets { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string SendToMail { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string MailSignature { get; set; }
        [JsonProperty(PropertyName = "h")]
        public bool ShowDuration { get; set; }
    }
}
