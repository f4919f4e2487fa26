/*
 * Motive record exchanged as JSON under short keys and stored in SQLite. It belongs to an office
 * and optionally to a group, and it can carry a duration.
 */
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace LannoTix.Models.Db
{
    public class Motive
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int OfficeId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "d")]
        public SlotColor SlotColor { get; set; }
        /// <summary>
        /// The asset links arrive nested in the motive's JSON under "e", but [Ignore] keeps them
        /// out of the motive table, so a motive read back from SQLite has no relations attached.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        [Ignore]
        public IEnumerable<MotiveAssetRelation> AssetsInRelation { get; set; }
        [JsonProperty(PropertyName = "id")]
        public bool IsDeleted { get; set; }
        [JsonProperty(PropertyName = "ud")]
        public bool UseDuration { get; set; }
        /// <summary>
        /// Plain integer with no unit given here; UseDuration says whether it applies.
        /// </summary>
        [JsonProperty(PropertyName = "du")]
        public int Duration { get; set; }
        [JsonProperty(PropertyName = "lmd")]
        public DateTime LastModificationDate { get; set; }
        [JsonProperty(PropertyName = "mgid")]
        public int? MotiveGroupId { get; set; }
    }
}
