using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication
{
    /// <summary>
    /// The access token of the connect services' OAuth token, which the token provider renews when
    /// it expired.
    /// </summary>
    [ExportEx(typeof(IAccessToken))]
    [ExportEx(typeof(IAcpAuthenticationService))]
    internal sealed class AccessToken : IAccessToken, IAcpAuthenticationService
    {
        private readonly IOAuthTokenProvider _tokenProvider;

        public AccessToken(IOAuthTokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        public async Task<string> GetAsync() => (await _tokenProvider.GetTokenAsync()).AccessToken;

        public Task<string> GetNewAccessTokenAsync() => GetAsync();
    }
}
