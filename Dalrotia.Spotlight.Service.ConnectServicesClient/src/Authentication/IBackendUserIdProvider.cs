/*
 * Contract for reading the backend user id out of a token, as a Maybe.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    public interface IBackendUserIdProvider
    {
        Maybe<string> ExtractUserId(OAuthToken token);
    }
}
