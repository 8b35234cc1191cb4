/*
 * Declares a single yes-or-no test that decides whether the token in a given container should be
 * updated.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation
{
    internal interface ITokenUpdateCondition
    {
        bool ShouldUpdateToken(OAuthTokenContainer tokenContainer);
    }
}
