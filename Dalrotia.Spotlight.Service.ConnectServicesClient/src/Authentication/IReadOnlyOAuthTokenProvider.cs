/*
 * Contract for reading the current token synchronously; an empty Maybe means no token is held.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    public interface IReadOnlyOAuthTokenProvider
    {
        Maybe<OAuthToken> GetToken();
    }
}
