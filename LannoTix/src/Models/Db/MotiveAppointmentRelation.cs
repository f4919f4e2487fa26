/*
 * Link between an appointment and a motive, keyed by their ids in JSON and storage.
 */
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;
using System;

namespace LannoTix.Models.Db
{
    public class MotiveAppointmentRelation
    {
        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "a")]
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Indexed so that rows for one appointment can be looked up by AppointmentId.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        [Indexed]
        public int AppointmentId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int MotiveId { get; set; }
        /// <summary>
        /// Neither stored nor serialized; stays default until other code fills it.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public SlotColor Color { get; set; }
        [Ignore]
        [JsonIgnore]
        public Motive Motive { get; set; }
    }
}
