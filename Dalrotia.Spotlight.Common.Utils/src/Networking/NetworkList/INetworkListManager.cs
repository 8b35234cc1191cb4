using System;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList
{
    /// <summary>
    /// Disposable because it holds network list resources; callers must dispose it to release them.
    /// Network objects are looked up by GUID, and the collection is filtered by connectivity level.
    /// GlobalConnectivityChanged reports overall changes, while NetworkStatusChanged carries the
    /// GUID of the affected network.
    /// </summary>
    public interface INetworkListManager : IDisposable
    {
        /// <summary>
        /// Returns whether the user is connected to a local machine or to the Internet.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Retrieves the Network object for the specified network.
        /// </summary>
        /// <param name="networkId">The unique GUID of the network to be retrieved.</param>
        /// <returns>Network</returns>
        Network GetNetwork(Guid networkId);

        /// <summary>
        /// Returns a collection of Network objects.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        NetworkCollection GetNetworks(NetworkConnectivityLevels level);

        /// <summary>
        /// Rescan for network connections
        /// </summary>
        event EventHandler GlobalConnectivityChanged;

        /// <summary>
        /// Something changed in the network configuration (lost connection/ got new connection)
        /// </summary>
        event EventHandler<Guid> NetworkStatusChanged;
    }
}
