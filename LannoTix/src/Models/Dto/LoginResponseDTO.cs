/*
 * Reads a token login response using the OAuth 2.0 field names access_token, token_type and
 * expires_in; ExpiresIn counts seconds.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Dto
{
    public class LoginResponseDTO
    {
        [JsonProperty(PropertyName = "access_token")]
        public string Token { get; set; }

        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "expires_in")]
        public int ExpiresIn { get; set; }
    }
}
