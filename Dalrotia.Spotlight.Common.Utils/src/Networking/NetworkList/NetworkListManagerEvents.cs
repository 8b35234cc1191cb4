using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList
{
    /// <summary>
    /// Subscribes to the Network List Manager's connection points for global connectivity and
    /// per-network events and raises them as .NET events; Dispose unsubscribes.
    /// </summary>
    internal sealed class NetworkListManagerEvents : IInternalNetworkListManagerEvents, INetworkListManagerEventsCallbacks, INetworkEventsCallbacks
    {
        private readonly NetworkListManagerClass _manager = new NetworkListManagerClass();
        private readonly IConnectionPoint _managerConnectionPoint;
        private readonly IConnectionPoint _networkConnectionPoint;
        private readonly int _managerCookie;
        private readonly int _networkCookie;

        public NetworkListManagerEvents()
        {
            var container = (IConnectionPointContainer)_manager;

            var managerEventsId = typeof(INetworkListManagerEventsCallbacks).GUID;
            container.FindConnectionPoint(ref managerEventsId, out _managerConnectionPoint);
            _managerConnectionPoint.Advise(this, out _managerCookie);

            var networkEventsId = typeof(INetworkEventsCallbacks).GUID;
            container.FindConnectionPoint(ref networkEventsId, out _networkConnectionPoint);
            _networkConnectionPoint.Advise(this, out _networkCookie);
        }

        public event NetworkAddedEventHandler NetworkAdded;

        public event NetworkDeletedEventHandler NetworkDeleted;

        public event NetworkConnectivityChangedEventHandler NetworkConnectivityChanged;

        public event NetworkPropertyChangedEventHandler NetworkPropertyChanged;

        public event EventHandler<ConnectivityStates> ConnectivityChangedEvent;

        public void ConnectivityChanged(ConnectivityStates newConnectivity)
            => ConnectivityChangedEvent?.Invoke(this, newConnectivity);

        void INetworkEventsCallbacks.NetworkAdded(Guid networkId) => NetworkAdded?.Invoke(networkId);

        void INetworkEventsCallbacks.NetworkDeleted(Guid networkId) => NetworkDeleted?.Invoke(networkId);

        void INetworkEventsCallbacks.NetworkConnectivityChanged(Guid networkId, ConnectivityStates newConnectivity)
            => NetworkConnectivityChanged?.Invoke(networkId, newConnectivity);

        void INetworkEventsCallbacks.NetworkPropertyChanged(Guid networkId, NlmNetworkPropertyChange flags)
            => NetworkPropertyChanged?.Invoke(networkId, flags);

        public void Dispose()
        {
            _managerConnectionPoint.Unadvise(_managerCookie);
            _networkConnectionPoint.Unadvise(_networkCookie);
        }
    }
}
