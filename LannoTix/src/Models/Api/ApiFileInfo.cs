/*
 * Identifies a file by an integer id, serialized under the JSON key "a".
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
	public class ApiFileInfo
	{
        [JsonProperty(PropertyName = "a")]
		public int Id { get; set; }
	}
}
