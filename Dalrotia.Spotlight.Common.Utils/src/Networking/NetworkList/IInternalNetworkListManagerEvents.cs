/*
 * Internal disposable source of network-list events: added, deleted, connectivity and property
 * changes per network Guid, plus a connectivity event using the standard EventHandler pattern with
 * ConnectivityStates.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList
{
    internal interface IInternalNetworkListManagerEvents : IDisposable
    {
        event NetworkAddedEventHandler NetworkAdded;

        event NetworkDeletedEventHandler NetworkDeleted;

        event NetworkConnectivityChangedEventHandler NetworkConnectivityChanged;

        event NetworkPropertyChangedEventHandler NetworkPropertyChanged;

        event EventHandler<ConnectivityStates> ConnectivityChangedEvent;
    }
}
