/*
 * Carries the sync metadata shared by API models: a deletion flag, the last modification time and
 * its author, under short JSON keys.
 */
using LannoTix.Interfaces.Api;
using System;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{

    public class ModelBaseApi : IModelBase
    {
        [JsonProperty(PropertyName = "id")]
        public bool IsDeleted { get; set; }

        [JsonProperty(PropertyName = "lmd")]
        public DateTime LastModificationDate { get; set; }

        [JsonProperty(PropertyName = "mb")]
        public string ModifiedBy { get; set; }

    }


}
