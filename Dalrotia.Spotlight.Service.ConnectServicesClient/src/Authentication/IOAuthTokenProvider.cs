using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    /// <summary>
    /// Supplies the current token and lets callers invalidate a token that the backend rejected.
    /// </summary>
    public interface IOAuthTokenProvider
    {
        /// <summary>
        ///     Retrieves an oauth token.
        ///     Client is expected to attach the returned token to all subsequent requests
        ///     (<see cref="OAuthToken.ToAuthHeader" />).
        /// </summary>
        /// <returns>
        ///     A <see cref="Task{T}" /> of type <see cref="OAuthToken" /> containing the request token
        /// </returns>
        Task<OAuthToken> GetTokenAsync();

        /// <summary>
        /// Tells the provider that this token was rejected, so the next GetTokenAsync does not
        /// return it again.
        /// </summary>
        void MarkAsExpired(OAuthToken token);
    }
}
