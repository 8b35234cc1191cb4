using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    /// <summary>
    /// Performs the actual token request, refreshing when a container with a refresh token is
    /// given.
    /// </summary>
    internal interface IOAuthenticator
    {
        /// <summary>
        ///     Requests an access token and returns it as a <see cref="OAuthToken" /> object.
        /// </summary>
        /// <param name="currentTokenContainer">
        ///     A <see cref="OAuthTokenContainer" /> object containing
        ///     the refresh token or null if the token should be requested from scratch.
        /// </param>
        Task<OAuthToken> GetTokenAsync(OAuthTokenContainer currentTokenContainer);
    }
}
