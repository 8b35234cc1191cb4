using System;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    /// <summary>
    /// The OAuth tokens that the backend pushes over the ACNS connection.
    /// </summary>
    internal interface IAcnsTokensFeed : IObservable<OAuthToken>
    {
    }
}
