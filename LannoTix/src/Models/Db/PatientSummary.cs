/*
 * Light patient entry holding only id and names, stored by Id and exchanged as JSON. It derives
 * its display and search names with SetFullName. That normalisation is simpler than
 * Patient.SetSearch, so the two types do not produce the same strings.
 */
using LannoTix.Models.Api;
using Mobile.Core.Extensions;
using Mobile.Core.Converters;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Models.Db
{
    public class PatientSummary : ModelBaseApi
    {
        /// <summary>
        /// Leaves FullName and FullNameSearch null until SetFullName is called.
        /// </summary>
        public PatientSummary() { }

        /// <summary>
        /// Copies the id and both names, then derives the search fields; a null patient throws.
        /// </summary>
        public PatientSummary(Patient patient)
        {
            Id = patient.Id;
            FirstName = patient.FirstName;
            LastName = patient.LastName;
            SetFullName();
        }

        [JsonProperty(PropertyName = "i")]
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "l")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }
        [Ignore]
        public string FullName { get; set; }
        [Ignore]
        public string FullNameSearch { get; set; }
        [Ignore]
        public string NameSort => !string.IsNullOrWhiteSpace(LastName) && LastName.Length > 0 ? LastName[0].ToString().ToUpper()
            : !string.IsNullOrWhiteSpace(FirstName) && FirstName.Length > 0 ? FirstName[0].ToString().ToUpper() : "?";

        public void SetFullName()
        {
            // Only spaces are removed, so "Jean-Luc" becomes "JEAN-LUC", unlike Patient.SetSearch,
            // which also drops hyphens and calls RemoveDiacritics.
            var first = FirstName?.Replace(" ", "").ToUpper();
            var last = LastName?.Replace(" ", "").ToUpper();
            // The first name is repeated so a substring matches names typed as "last first" or
            // "first last".
            FullNameSearch = first + last + first;
            FullName = last + " " + first;
        }
    }
}
