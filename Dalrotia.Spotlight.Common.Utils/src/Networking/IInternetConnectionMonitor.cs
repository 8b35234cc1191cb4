/*
 * Extends IHttpPing with a connectivity-change event and a connection flag wrapped in Maybe.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Networking
{
    public interface IInternetConnectionMonitor : IHttpPing
    {
        event EventHandler GlobalConnectivityChanged;

        Maybe<bool> IsConnectedToInternet { get; }
    }
}
