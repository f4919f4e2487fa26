/*
 * Describes one appointment in a move check: its order, id, status, old and new dates as strings,
 * a flag that blocks the move, and the reason and message, exposed through ICheckAppointment.
 */
using LannoTix.Interfaces;
using Newtonsoft.Json;

namespace LannoTix.Models.Dto
{
    public class AppointmentMoveCheckDTO : ICheckAppointment
    {
        [JsonProperty(PropertyName = "a")]
        public int Order { get; set; }

        /// <summary>
        /// Id serializes as "i", so renaming this JSON name changes the wire format.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public string OldDate { get; set; }

        [JsonProperty(PropertyName = "c")]
        public AppointmentStatus Status { get; set; }

        [JsonProperty(PropertyName = "d")]
        public string NewDate { get; set; }

        [JsonProperty(PropertyName = "e")]
        public bool DontMove { get; set; }

        [JsonProperty(PropertyName = "f")]
        public CheckError Reason { get; set; }

        [JsonProperty(PropertyName = "g")]
        public string Message { get; set; }
    }
}
