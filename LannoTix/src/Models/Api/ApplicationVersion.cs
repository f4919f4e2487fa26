/*
 * Describes an application version by its display name, integer code, release date and release
 * note, each mapped to a one-letter JSON key.
 */
using System;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class ApplicationVersion
    {
        [JsonProperty(PropertyName = "a")]
        public string VersionName { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int VersionCode { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime ReleaseDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string ReleaseNote { get; set; }
    }
}
