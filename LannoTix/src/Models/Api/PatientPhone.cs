/*
 * Wraps a sequence of PhoneNumber records under the single JSON key "a".
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Models.Api
{
    public class PatientPhone
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<PhoneNumber> PhoneNumbers { get; set; }
    }
}
