/*
 * Describes a physician as exchanged in JSON under short keys: identity, address, registration
 * numbers, a Guid, a slot colour and phone numbers. The constructor starts PhoneNumbers as an
 * empty list, so a newly built instance never has it null. ToString gives the "Last First" display
 * form.
 */
using System;
using System.Collections.Generic;
using LannoTix.Models.Api;
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
namespace LannoTix.Models
{
    public class Physician
    {
        public Physician()
        {
            PhoneNumbers = new List<PhoneNumber>();
        }

        [JsonProperty("aid")]
        public string ApplicationUserId { get; set; }

        [JsonProperty(PropertyName = "pn")]
        public List<PhoneNumber> PhoneNumbers { get; set; }

        [JsonProperty("n")]
        public string LastName { get; set; }

        [JsonProperty("f")]
        public string FirstName { get; set; }

        [JsonProperty("ad")]
        public string Address { get; set; }

        [JsonProperty("z")]
        public int? Zipcode { get; set; }

        [JsonProperty("c")]
        public string City { get; set; }

        [JsonProperty("co")]
        public string Country { get; set; }

        [JsonProperty("ade")]
        public int? Adeli { get; set; }

        [JsonProperty("on")]
        public int? OrderNumber { get; set; }

        /// <summary>
        /// The setter is private, so only this class or Json.NET can assign it; Json.NET is allowed
        /// to because of the JsonProperty attribute.
        /// </summary>
        [JsonProperty("g")]
        public Guid Guid { get; private set; }

        [JsonProperty(PropertyName = "gk")]
        public int GuidKey { get; set; }

        [JsonProperty("col")]
        public SlotColor PhysicianColor { get; set; }

        /// <summary>
        /// Uses the same "LastName FirstName" order that Appointment.SetPhysician uses for
        /// PhysicianName.
        /// </summary>
        public override string ToString()
        {
            return $"{LastName} {FirstName}";
        }
    }
}
