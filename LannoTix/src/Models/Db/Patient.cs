/*
 * Patient record stored in SQLite by Id and exchanged as JSON under short keys, plus a set of
 * derived fields for display and search. Phone numbers travel in the JSON but are not a column of
 * the patient row. SetSearch fills the normalised name fields, and these are not refreshed when
 * FirstName or LastName change, so it must be called again after every name edit.
 */
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using Mobile.Core.Extensions;
using Mobile.Core.Converters;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.ObjectModel;

namespace LannoTix.Models.Db
{
    public class Patient : ModelBaseApi
    {
        /// <summary>
        /// Starts with an empty collection so PhoneNumbers is not null on a freshly built patient;
        /// deserialization can still replace it.
        /// </summary>
        public Patient()
        {
            PhoneNumbers = new ObservableCollection<PhoneNumber>();
        }

        [JsonProperty(PropertyName = "i")]
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "bd")]
        public DateTime? BirthDate { get; set; }
        [JsonProperty(PropertyName = "j")]
        public string Job { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string MailAddress { get; set; }
        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId { get; set; }
        [JsonProperty(PropertyName = "ad")]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "igm")]
        public bool? IsGenderMale { get; set; }
        [JsonProperty(PropertyName = "z")]
        public string Zipcode { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "co")]
        public string Country { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public long SocialSecurityNumber { get; set; }
        [JsonProperty(PropertyName = "sk")]
        public short SocialSecurityKey { get; set; }
        [JsonProperty(PropertyName = "mu")]
        public string Mutual { get; set; }
        [JsonProperty(PropertyName = "mn")]
        public long MutualNumber { get; set; }
        /// <summary>
        /// The setter is private, so no outside code assigns the Guid; the JsonProperty attribute
        /// still lets Json.NET fill it when deserializing.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public Guid Guid { get; private set; }
        [JsonProperty(PropertyName = "lrf")]
        public string LocalRef { get; set; }
        [JsonProperty(PropertyName = "llmd")]
        public DateTime? LocalModificationDateTime { get; set; }
        [JsonProperty(PropertyName = "iid")]
        public int InsuredId { get; set; }
        [JsonProperty(PropertyName = "irf")]
        public string InsuredRef { get; set; }
        [JsonProperty(PropertyName = "pid")]
        public int? ParentId { get; set; }
        [JsonProperty(PropertyName = "act")]
        public string AccountCreationToken { get; set; }
        /// <summary>
        /// Stored as a column but left out of the JSON.
        /// </summary>
        [JsonIgnore]
        public string Motive { get; set; }
        [JsonProperty(PropertyName = "pn")]
        [Ignore]
        public ObservableCollection<PhoneNumber> PhoneNumbers { get; set; }
        [JsonIgnore]
        [Ignore]
        public int RemoteId { get; set; }

        /// <summary>
        /// Gives "Last First", e.g. LastName "Doe" and FirstName "Jane" give "Doe Jane"; a null
        /// name becomes empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", LastName, FirstName);
        }

        [Ignore]
        [JsonIgnore]
        public bool CreateAccount { get; set; }
        [Ignore]
        [JsonIgnore]
        public string FullName { get; set; }
        [Ignore]
        [JsonIgnore]
        public string FullNameSearch { get; set; }
        [Ignore]
        [JsonIgnore]
        public string ZipCodeCity => Zipcode + " " + City;
        /// <summary>
        /// Gives null when IsGenderMale has no value, "Homme" for true and "Femme" for false.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string Gender => IsGenderMale.HasValue ? IsGenderMale.Value == true ? "Homme" : "Femme" : null;
        /// <summary>
        /// Excluded from storage only; with no JsonProperty it is serialized under its own name
        /// "ExactSearch", as NameSort is.
        /// </summary>
        [Ignore]
        public string ExactSearch { get; set; }
        [Ignore]
        public string NameSort
        {
            // Takes the first character of LastName uppercased, falls back to FirstName, then "?";
            // the character is kept as is apart from ToUpper, so "élise" gives "É".
            get
            {
                if (!string.IsNullOrWhiteSpace(LastName) && LastName.Length > 0)
                    return LastName[0].ToString().ToUpper();
                else if (!string.IsNullOrWhiteSpace(FirstName) && FirstName.Length > 0)
                    return FirstName[0].ToString().ToUpper();
                else
                    return "?";
            }
        }

        [Ignore]
        [JsonIgnore]
        public string FirstNameUpper { get; private set; }
        [Ignore]
        [JsonIgnore]
        public string LastNameUpper { get; private set; }

        public void SetSearch()
        {
            // For FirstName "Jean-Luc" and LastName "De la Tour", spaces and hyphens are dropped
            // after RemoveDiacritics, giving "JEANLUC" and "DELATOUR"; a null name stays null.
            FirstNameUpper = FirstName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
            LastNameUpper = LastName?.RemoveDiacritics().Replace(" ", "").Replace("-", "").ToUpper();
            // A null part concatenates as empty, so a missing last name gives ExactSearch equal to
            // the first name alone.
            ExactSearch = FirstNameUpper + LastNameUpper;
            // "JEANLUCDELATOURJEANLUC" repeats the first name so that both "DELATOURJEANLUC" and
            // "JEANLUCDELATOUR" occur in it as substrings.
            FullNameSearch = FirstNameUpper + LastNameUpper + FirstNameUpper;
            // With a null first name this leaves a trailing space, e.g. "DELATOUR ".
            FullName = LastNameUpper + " " + FirstNameUpper;
        }
    }
}
