/*
 * Holds the sort order for a patient debts listing, under the JSON key "a".
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Bridge
{
	public class PatientDebtsFilter
	{
        [JsonProperty(PropertyName = "a")]
		public PatientDebtsOrder Order { get; set; }
	}
}
