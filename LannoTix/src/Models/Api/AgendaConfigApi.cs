/*
 * Carries an agenda configuration's id, name, optional last-set time and favorite flag, each
 * serialized by Newtonsoft.Json under a single-letter key.
 */
using System;
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
	public class AgendaConfigApi
	{
		[JsonProperty(PropertyName = "a")]
		public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
		public string Name { get; set; }

        [JsonProperty(PropertyName = "c")]
		public DateTime? LastSet { get; set; }

        [JsonProperty(PropertyName = "d")]
		public bool IsFavorite { get; set; }
	}
}
