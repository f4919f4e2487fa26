/*
 * Asset-to-motive link that travels only as JSON, nested inside Motive.AssetsInRelation.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Db
{
    public class MotiveAssetRelation
    {
        [JsonProperty(PropertyName = "a")]
        public int AssetId { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int MotiveId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public bool MustBeAvailable { get; set; }
    }
}
