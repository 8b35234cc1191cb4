/*
 * Exposes the COM network list manager to the program. Connectivity queries and network lookups go
 * straight to one NetworkListManagerClass instance, and PingAsync is passed to the injected
 * IHttpPing. The COM event sink is created only when the first handler subscribes to either public
 * event. From then on its five events are funneled into two: GlobalConnectivityChanged for overall
 * connectivity, and NetworkStatusChanged, which carries the affected network id. Dispose releases
 * the sink if one was created.
 */
using System;
using System.Threading.Tasks;

using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM;
using Dalrotia.Spotlight.Common.Utils.Networking.NetworkList.COM.Interfaces;
using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Networking.NetworkList
{
    [ExportEx(typeof(INetworkListManager))]
    [ExportEx(typeof(IInternetConnectionMonitor))]
    public sealed class NetworkListManager : INetworkListManager, IDisposable, IInternetConnectionMonitor, IHttpPing
    {
        private readonly IHttpPing _ping;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NetworkListManager>(Component.Default);
        private readonly NetworkListManagerClass _manager = new NetworkListManagerClass();
        private IInternalNetworkListManagerEvents _events;

        public NetworkListManager(IHttpPing ping)
        {
            _ping = ping;
        }

        public event EventHandler GlobalConnectivityChanged
        {
            add
            {
                // Subscribing is what creates the COM sink. Unsubscribing leaves the sink in place
                // until Dispose, so handlers can be added again without creating it anew.
                InitializeEvents();
                GlobalConnectivityChangedInternal += value;
            }
            remove => GlobalConnectivityChangedInternal -= value;
        }

        public event EventHandler<Guid> NetworkStatusChanged
        {
            add
            {
                InitializeEvents();
                NetworkStatusChangedInternal += value;
            }
            remove => NetworkStatusChangedInternal -= value;
        }

        private event EventHandler GlobalConnectivityChangedInternal;

        private event EventHandler<Guid> NetworkStatusChangedInternal;

        public bool IsConnected => _manager.IsConnected;

        /// <summary>
        /// Unlike IsConnected, a failure in the COM call is logged and turned into Maybe.None, so
        /// callers can tell "unknown" apart from "disconnected".
        /// </summary>
        public Maybe<bool> IsConnectedToInternet
        {
            get
            {
                try
                {
                    return _manager.IsConnectedToInternet;
                }
                catch (Exception e)
                {
                    _logger.Warning(e, "Unable to retrieve internet connectivity.");
                    return Maybe.None;
                }
            }
        }

        public NetworkCollection GetNetworks(NetworkConnectivityLevels level)
        {
            return new NetworkCollection(_manager.GetNetworks(level));
        }

        public Network GetNetwork(Guid networkId)
        {
            return new Network(_manager.GetNetwork(networkId));
        }

        public Task<bool> PingAsync()
        {
            return _ping.PingAsync();
        }

        public void Dispose()
        {
            _events?.Dispose();
        }

        /// <summary>
        /// The new state is dropped: subscribers get only empty args and must query IsConnected or
        /// IsConnectedToInternet themselves.
        /// </summary>
        private void ConnectivityChangedEvent(object sender, ConnectivityStates state)
        {
            GlobalConnectivityChangedInternal?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Added, deleted, property-changed and connectivity-changed notifications all raise the
        /// same event with only the network id, so handlers can't tell which kind of change
        /// happened.
        /// </summary>
        private void NetworkDeleted(Guid networkId)
        {
            NetworkStatusChangedInternal?.Invoke(this, networkId);
        }

        private void NetworkPropertyChanged(Guid networkId, NlmNetworkPropertyChange flags)
        {
            NetworkStatusChangedInternal?.Invoke(this, networkId);
        }

        private void NetworkAdded(Guid networkId)
        {
            NetworkStatusChangedInternal?.Invoke(this, networkId);
        }

        private void NetworkConnectivityChanged(Guid networkId, ConnectivityStates newConnectivity)
        {
            NetworkStatusChangedInternal?.Invoke(this, networkId);
        }

        private void InitializeEvents()
        {
            // This guard builds and wires the sink once, so a later subscription to either event
            // reuses the handlers already attached.
            if (_events != null)
            {
                return;
            }

            _events = new NetworkListManagerEvents();
            _events.NetworkConnectivityChanged += NetworkConnectivityChanged;
            _events.NetworkAdded += NetworkAdded;
            _events.NetworkDeleted += NetworkDeleted;
            _events.NetworkPropertyChanged += NetworkPropertyChanged;
            _events.ConnectivityChangedEvent += ConnectivityChangedEvent;
        }
    }
}
