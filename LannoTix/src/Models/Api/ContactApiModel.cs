/*
 * Carries a contact message: its title, type, origin, sender email and username, the message text,
 * and the application, platform and version it comes from. Each property maps to a fixed
 * single-letter JSON key, so renaming a property does not change what is serialized.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class ContactApiModel
    {
        [JsonProperty(PropertyName = "a")]
        public string Application { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "c")]
        public ContactType Type { get; set; }
        [JsonProperty(PropertyName = "o")]
        public ContactOrigin Origin { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string Text { get; set; }
        [JsonProperty(PropertyName = "u")]
        public string Username { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string Platform { get; set; }
        [JsonProperty(PropertyName = "v")]
        public string Version { get; set; }
    }
}
