/*
 * Asset record that is stored in SQLite with Id as the primary key and exchanged as JSON under
 * short keys. It is tied to an office by OfficeId and carries a display colour and a priority.
 */
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;
using System;

namespace LannoTix.Models.Db
{
    public class Asset
    {
        [JsonProperty(PropertyName = "a")]
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int OfficeId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool IsIdle { get; set; }
        [JsonProperty(PropertyName = "e")]
        public SlotColor SlotColor { get; set; }
        [JsonProperty(PropertyName = "f")]
        public int DisplayPriority { get; set; }
        /// <summary>
        /// The JSON key "id" carries the deletion flag and not the identifier, which travels as
        /// "a".
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public bool IsDeleted { get; set; }
        [JsonProperty(PropertyName = "lmd")]
        public DateTime LastModificationDate { get; set; }
        [JsonProperty(PropertyName = "ma")]
        public bool ManyAssets { get; set; }
        [JsonProperty(PropertyName = "ac")]
        public int AssetCount { get; set; }
    }
}
