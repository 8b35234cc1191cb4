/*
 * Lazily builds and hands out one shared set of endpoint protection SDK wrappers. One EpSdkClient
 * and one EpSdkApi are created on first use and passed into every feature API, so all of them talk
 * over the same connection. Because every property goes through those two, Initialize has to run
 * before any property is read. Dispose tears down only the client, and only if it was ever
 * created.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    public class EndpointProtectionProxy : IEndpointProtectionProxy, IDisposable
    {
        /// <summary>
        /// Only factories are stored here; the lambdas read _endpointProtectionInfo and
        /// _reconnectingClient when they run, not now, which is why construction can come before
        /// Initialize. The true flag makes each Lazy thread safe, so concurrent first reads get one
        /// instance, and an exception thrown by a factory is cached and rethrown on every later
        /// read.
        /// </summary>
        public EndpointProtectionProxy()
        {
            _epSdkClient = new Lazy<IEpSdkClient>(() => { return new EpSdkClient(_endpointProtectionInfo); }, true);
            // Forces _epSdkClient.Value, so this API and every feature wrapper below share that
            // client instance.
            _epSdkApi = new Lazy<IEpSdkApi>(() => { return new EpSdkApi(_endpointProtectionInfo, _reconnectingClient, _epSdkClient.Value); }, true);
            _epSdkConfiguratorApi = new Lazy<IEpSdkConfiguratorApi>(() => { return new EpSdkConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _realTimeProtectionConfiguratorApi = new Lazy<IRealTimeProtectionConfiguratorApi>(() => { return new RealTimeProtectionConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _amsiApi = new Lazy<IAmsiApi>(() => { return new AmsiApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _firewallApi = new Lazy<IFirewallApi>(() => { return new FirewallApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _firewallConfiguratorApi = new Lazy<IFirewallConfiguratorApi>(() => { return new FirewallConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _netProtectionApi = new Lazy<INetProtectionApi>(() => { return new NetProtectionApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _netProtectionConfiguratorApi = new Lazy<INetProtectionConfiguratorApi>(() => { return new NetProtectionConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _productInformationApi = new Lazy<IProductInformationApi>(() => { return new ProductInformationApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _quarantineApi = new Lazy<IQuarantineApi>(() => { return new QuarantineApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _realTimeProtectionApi = new Lazy<IRealTimeProtectionApi>(() => { return new RealTimeProtectionApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _scannerConfigurationApi = new Lazy<IScannerConfiguratorApi>(() => { return new ScannerConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _systemEventsApi = new Lazy<ISystemEventsApi>(() => { return new SystemEventsApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _systemEventsConfiguratorApi = new Lazy<ISystemEventsConfiguratorApi>(() => { return new SystemEventsConfiguratorApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
            _updaterApi = new Lazy<IUpdaterApi>(() => { return new UpdaterApi(_epSdkApi.Value, _epSdkClient.Value); }, true);
        }

        /// <summary>
        /// Must be called before any property is read; once the client or API exists, later calls
        /// change nothing for them, because their factories have already consumed these values.
        /// </summary>
        public void Initialize(IEndpointProtectionInfo endpointProtectionInfo, IReconnectingClient reconnectingClient)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _reconnectingClient = reconnectingClient;
        }

        public IEpSdkClient Client => _epSdkClient.Value;

        public IEpSdkApi Api => _epSdkApi.Value;

        public IEpSdkConfiguratorApi ConfiguratorApi => _epSdkConfiguratorApi.Value;

        public IRealTimeProtectionConfiguratorApi RealTimeProtectionConfiguratorApi => _realTimeProtectionConfiguratorApi.Value;

        public IAmsiApi AmsiApi => _amsiApi.Value;

        public IFirewallApi FirewallApi => _firewallApi.Value;

        public IFirewallConfiguratorApi FirewallConfiguratorApi => _firewallConfiguratorApi.Value;

        public INetProtectionApi NetProtectionApi => _netProtectionApi.Value;

        public INetProtectionConfiguratorApi NetProtectionConfiguratorApi => _netProtectionConfiguratorApi.Value;

        public IProductInformationApi ProductInformationApi => _productInformationApi.Value;

        public IQuarantineApi QuarantineApi => _quarantineApi.Value;

        public IRealTimeProtectionApi RealTimeProtectionApi => _realTimeProtectionApi.Value;

        /// <summary>
        /// Unlike the other properties, this builds a new ScannerApi on every read instead of
        /// caching one.
        /// </summary>
        public IScannerApi ScannerApi => new ScannerApi(Api, Client);

        public IScannerConfiguratorApi ScannerConfiguratorApi => _scannerConfigurationApi.Value;

        public ISystemEventsApi SystemEventsApi => _systemEventsApi.Value;

        public ISystemEventsConfiguratorApi SystemEventsConfiguratorApi => _systemEventsConfiguratorApi.Value;

        public IUpdaterApi UpdaterApi => _updaterApi.Value;

        /// <summary>
        /// IsValueCreated is checked first so disposing an unused proxy does not create a client
        /// just to dispose it. Only the client is disposed, and the as-cast skips it if the value
        /// is not an EpSdkClient.
        /// </summary>
        public void Dispose()
        {
            if (_epSdkClient.IsValueCreated)
            {
                (_epSdkClient.Value as EpSdkClient)?.Dispose();
            }
        }

        /// <summary>
        /// Set by Initialize and read by the client and API factories; null until then.
        /// </summary>
        private IEndpointProtectionInfo _endpointProtectionInfo;
        private IReconnectingClient _reconnectingClient;
        /// <summary>
        /// Root of the factory chain: every other Lazy here forces this one, directly or through
        /// _epSdkApi.
        /// </summary>
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        private readonly Lazy<IEpSdkApi> _epSdkApi;
        private readonly Lazy<IEpSdkConfiguratorApi> _epSdkConfiguratorApi;
        private readonly Lazy<IRealTimeProtectionConfiguratorApi> _realTimeProtectionConfiguratorApi;
        private readonly Lazy<IAmsiApi> _amsiApi;
        private readonly Lazy<IFirewallApi> _firewallApi;
        private readonly Lazy<IFirewallConfiguratorApi> _firewallConfiguratorApi;
        private readonly Lazy<INetProtectionApi> _netProtectionApi;
        private readonly Lazy<INetProtectionConfiguratorApi> _netProtectionConfiguratorApi;
        private readonly Lazy<IProductInformationApi> _productInformationApi;
        private readonly Lazy<IQuarantineApi> _quarantineApi;
        private readonly Lazy<IRealTimeProtectionApi> _realTimeProtectionApi;
        private readonly Lazy<IScannerConfiguratorApi> _scannerConfigurationApi;
        private readonly Lazy<ISystemEventsApi> _systemEventsApi;
        private readonly Lazy<ISystemEventsConfiguratorApi> _systemEventsConfiguratorApi;
        private readonly Lazy<IUpdaterApi> _updaterApi;
    }
}
