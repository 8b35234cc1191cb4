/*
 * Declares a single yes-or-no test that judges whether a given token container counts as invalid.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation
{
    internal interface IInvalidTokenCondition
    {
        bool IsInvalidToken(OAuthTokenContainer container);
    }
}
