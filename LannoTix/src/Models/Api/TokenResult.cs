/*
 * Without JsonProperty attributes, JSON keys bind by these property names, underscores included.
 */
using Newtonsoft.Json;

namespace LannoTix.Models.Api
{
    public class TokenResult
    {
        public string Token_Type { get; set; }
        public string Access_Token { get; set; }
        public string UserName { get; set; }
    }
}
