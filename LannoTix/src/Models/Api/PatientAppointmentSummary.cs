/*
 * Summarizes one patient's appointments: the patient id, patient SMS details, a modification count
 * and the appointments, each given by id, start time and physician id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class PatientAppointmentSummary
    {
        [JsonProperty(PropertyName = "a")]
        public int PatientId { get; set; }
        [JsonProperty(PropertyName = "b")]
        public PatientSmsDTO Patient { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int ModificationsCount { get; set; }
        [JsonProperty(PropertyName = "d")]
        public IEnumerable<AppointmentSummary> Appointments { get; set; }
    }

    /// <summary>
    /// Implements Interfaces.IAppointmentSummary, so code typed against that interface can take
    /// these deserialized items directly.
    /// </summary>
    public class AppointmentSummary : Interfaces.IAppointmentSummary
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public System.DateTime StartDateTime { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string PhysicianId { get; set; }
    }
}
