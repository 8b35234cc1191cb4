using System;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    /// <summary>
    /// The OAuth tokens as they change, whether pushed by the backend or obtained locally.
    /// </summary>
    public interface IOAuthTokenFeed : IObservable<OAuthToken>
    {
    }
}
