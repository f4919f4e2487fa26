/*
 * Carries a reduced patient record, with Id, last and first name and phone numbers, under short
 * JSON keys.
 */
using LannoTix.Models.Db;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Models.Api
{
    public class PatientSmsDTO
    {
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "pn")]
        public List<PhoneNumber> PhoneNumbers { get; set; }
    }
}
