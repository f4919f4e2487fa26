/*
 * Links one asset to one appointment by their integer ids and records a creation date, under
 * single-letter JSON names.
 */
using System;
using LannoTix.Models.Enums;
using SQLite;
using Newtonsoft.Json;

namespace LannoTix.Models.Db
{
    public class AppointmentAssetRelation
    { 
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int AssetId { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int AppointmentId { get; set; }
        /// <summary>
        /// Color, DisplayPriority and Asset are neither serialized nor stored as SQLite columns, so
        /// their values live only in memory and are lost on save or round trip.
        /// </summary>
        [JsonIgnore]
        [Ignore]
        public SlotColor Color { get; set; }
        
        [JsonIgnore]
        [Ignore]
        public int DisplayPriority { get; set; }
        [JsonIgnore]
        [Ignore]
        public Asset Asset { get; set; }
    }
}
