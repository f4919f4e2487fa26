/*
 * Describes an office with short JSON keys: identity, postal fields, country, phone numbers and
 * office type. ParentId is nullable, so an office may have no parent.
 */
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Models.Api
{
    public class OfficeApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Address { get; set; }
        /// <summary>
        /// Zipcode is an int?, so it can be absent, and a postal code with leading zeros loses them
        /// once stored as a number.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public int? Zipcode { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "f")]
        public CountryEnum CountryEnum { get; set; }
        [JsonProperty(PropertyName = "g")]
        public List<PhoneNumber> PhoneNumbers { get; set; }
        [JsonProperty(PropertyName = "h")]
        public OfficeType OfficeType { get; set; }

        [JsonProperty(PropertyName = "i")]
        public int? ParentId { get; set; }
    }
}
