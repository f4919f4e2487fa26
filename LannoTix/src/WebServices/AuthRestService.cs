using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Services;
using LannoTix.Interfaces;
using LannoTix.Models.Api;
using LannoTix.Models.Dto;
using LannoTix.Models.Local;

namespace LannoTix.WebServices
{
    /// <summary>
    /// Signs in and sends the token kept in the user settings on every authenticated call. The
    /// token is read at each request, since each web service holds its own instance.
    /// </summary>
    public class AuthRestService : RestServiceBase, IAuthService
    {
        private const string TokenEndPoint = "/token";
        private const string TestEndPoint = "/api/Token";

        protected override string GetToken()
        {
            return UserSettings.Current?.IdentityToken;
        }

        public Task<LoginResponseDTO> Post(string username, string password)
        {
            return PostJson<LoginResponseDTO>(TokenEndPoint, new ApiCredentials(username, password), false);
        }

        /// <summary>
        /// True when the server still accepts the stored token.
        /// </summary>
        public async Task<bool> TestToken()
        {
            await Get<TokenResult>(TestEndPoint, true);
            return IsSuccess;
        }

        /// <summary>
        /// Same test, telling the server which app and device use the token.
        /// </summary>
        public async Task<bool> TestTokenWithPayload()
        {
            await PostJson<TokenResult>(TestEndPoint, new AuthPayload(MobileUnity.Resolve<IAppInfo>()), true);
            return IsSuccess;
        }
    }
}
