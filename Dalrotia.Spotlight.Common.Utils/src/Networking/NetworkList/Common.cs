/*
 * Declares four delegate types for network-list events; each receives the network's Guid, and the
 * connectivity and property variants also carry a new connectivity state or property-change flags.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList
{
    public delegate void NetworkAddedEventHandler(Guid networkId);

    public delegate void NetworkDeletedEventHandler(Guid networkId);

    public delegate void NetworkConnectivityChangedEventHandler(Guid networkId, Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces.ConnectivityStates newConnectivity);

    public delegate void NetworkPropertyChangedEventHandler(Guid networkId, Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces.NlmNetworkPropertyChange flags);

}
