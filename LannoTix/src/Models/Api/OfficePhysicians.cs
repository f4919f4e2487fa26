/*
 * Bundles an office's physicians with their office relations and all offices, plus the Id of the
 * current physician, which GetCurrent resolves against the Physicians list. OfficePhysician
 * carries a physician's profile and display settings and compares equal by Id alone.
 * OfficeRelationApi ties a physician Id to an office Id, with weekday filters.
 */
using LannoTix.Models.Db;
using LannoTix.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Models.Api
{
    public class OfficePhysicians
    {
        /// <summary>
        /// Current holds a physician Id, matched against OfficePhysician.Id in GetCurrent.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public string Current { get; set; }
        [JsonProperty(PropertyName = "b")]
        public List<OfficePhysician> Physicians { get; set; }
        [JsonProperty(PropertyName = "c")]
        public List<OfficeRelationApi> PhysicianOfficeRelations { get; set; }
        [JsonProperty(PropertyName = "d")]
        public List<OfficeApi> AllOffices { get; set; }
        /// <summary>
        /// Returns the first physician whose Id equals Current by ordinal string comparison. It
        /// yields null when Physicians is null, empty or has no match, including when Current is
        /// null and no Id is null.
        /// </summary>
        public OfficePhysician GetCurrent()
        {
            return Physicians?.FirstOrDefault(x => x.Id == Current);
        }
    }
    public class OfficePhysician
    {
        [JsonProperty(PropertyName = "a")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime ExpirationDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public AgendaColor AgendaColor { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "f")]
        public int? Zipcode { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "h")]
        public CountryEnum CountryEnum { get; set; }

        [JsonProperty(PropertyName = "i")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "j")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public DateTime? MemberInOfficeSince { get; set; }

        [JsonProperty(PropertyName = "l")]
        public int DisplayOrder { get; set; }

        [JsonProperty(PropertyName = "m")]
        public bool HasAccessToPrivateAppointment { get; set; }

        [JsonProperty(PropertyName = "n")]
        public bool HasReaderAccess { get; set; }

        [JsonProperty(PropertyName = "o")]
        public SlotColor PhysicianColor { get; set; }

        [JsonProperty(PropertyName = "p")]
        public string SeoName { get; set; }
        /// <summary>
        /// Equality rests only on Id, so two instances with the same Id but different names or
        /// colors are equal. Anything that is not an OfficePhysician, null included, is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is OfficePhysician other)) return false;
            return other.Id == Id;
        }
    }
    public class OfficeRelationApi
    {
        [JsonProperty(PropertyName = "a")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int OfficeId { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int? ParentOfficeId { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool HasLeft { get; set; }
        [JsonProperty(PropertyName = "e")]
        public List<WeekDayFilter> Filters { get; set; }
    }
}
