/*
 * Wraps the COM network-list interfaces. Network passes each property read or write straight to
 * its INetwork on every access and caches nothing. NetworkCollection turns an untyped enumerable
 * into Network wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM
{
    public class Network
    {
        private readonly INetwork _network;

        internal Network(INetwork network)
        {
            _network = network;
        }

        public NetworkCategory Category
        {
            get => _network.GetCategory();
            set => _network.SetCategory(value);
        }

        public bool IsConnected => _network.IsConnected;

        public string Name => _network.GetName();

        public Guid NetworkId => _network.GetNetworkId();
    }

    public class NetworkCollection : IEnumerable<Network>
    {
        private readonly IEnumerable _networkEnumerable;

        internal NetworkCollection(IEnumerable networkEnumerable)
        {
            _networkEnumerable = networkEnumerable;
        }

        public IEnumerator<Network> GetEnumerator()
        {
            // Items are wrapped one at a time as the caller iterates, and each enumeration makes
            // new wrappers. The foreach cast throws for any item that isn't an INetwork.
            foreach (INetwork network in _networkEnumerable)
            {
                yield return new Network(network);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
