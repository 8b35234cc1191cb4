/*
 * Obtains OAuth tokens asynchronously: a temporary one from no input, a permanent one from a
 * temporary token or from a login token plus hardware id, and a refreshed one from a refresh token
 * string.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi
{
    internal interface IOAuthApiService
    {
        Task<OAuthToken> GetTemporaryTokenAsync();

        Task<OAuthToken> GetPermanentTokenAsync(OAuthToken temporaryToken);

        /// <summary>
        /// The trailing token is optional and defaults to null, so callers may supply only the
        /// login token and hardware id.
        /// </summary>
        Task<OAuthToken> GetPermanentTokenAsync(string customLoginToken, string hardwareId, OAuthToken token = null);

        Task<OAuthToken> GetRefreshTokenAsync(string refreshToken);
    }
}
