/*
 * Contract that supplies a default OAuth token synchronously, without taking any input.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    internal interface IInitialOAuthTokenFactory
    {
        OAuthToken GetDefaultAuthToken();
    }
}
