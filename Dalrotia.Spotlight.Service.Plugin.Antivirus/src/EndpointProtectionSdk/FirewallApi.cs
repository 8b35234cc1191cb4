/*
 * Wraps the SDK firewall, offering status queries, start, stop and a trusted stop. It re-raises
 * the firewall's status-change, app-inspection and IDS alert events as its own. The constructor
 * tries to create the Firewall once and subscribes to IEpSdkApi.Connected only if that fails.
 * OnConnected then retries on each connection and unsubscribes after the first success. Until an
 * instance exists, FirewallInstance throws NotConnectedException, which Invoke reports as a
 * NotConnected error.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IFirewallApi))]
    internal sealed class FirewallApi : IFirewallApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallApi>(Component.EndpointProtectionSDKWrapper);
        private readonly IEpSdkApi _epSdkApi;
        private readonly Lazy<IEpSdkClient> _epSdkClient;
        /// <summary>
        /// Not readonly because OnConnected assigns it. Null means no instance has been created
        /// yet.
        /// </summary>
        private IFirewall _firewall;
        public event EventHandler<ProtectionStatus> StatusChanged;
        public event EventHandler<FirewallAlert> AppInspected;
        public event EventHandler<IdsAlert> IdsAlert;

        public FirewallApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _firewall = CreateFirewallInstance()
                .Match(
                    instance => instance,
                    error =>
                    {
                        // Subscribing only in the error branch means a successful first creation
                        // never listens for reconnects.
                        _epSdkApi.Connected += OnConnected;
                        error.Log(_logger, "Failed to create Firewall instance.");
                        return null;
                    });
        }

        public Result<bool, EpSdkError> IsActive()
        {
            return _epSdkApi.Invoke(() => FirewallInstance.IsActive());
        }

        public Result<FirewallRuntimeInfo, EpSdkError> GetRuntimeInfo()
        {
            return _epSdkApi.Invoke(() => FirewallInstance.RuntimeInfo());
        }

        public Result<bool, EpSdkError> Start()
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallInstance.Start();
                return true;
            });
        }

        public Result<bool, EpSdkError> Stop()
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallInstance.Stop();
                return true;
            });
        }

        public Result<bool, EpSdkError> StopAsTrusted()
        {
            // Builds a recorder-backed Firewall instead of using _firewall, so it works even while
            // _firewall is null, provided the SDK is installed and connected.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new Firewall(messageRecorder).Stop();
                return true;
            });
        }

        private Result<IFirewall, EpSdkError> CreateFirewallInstance()
        {
            return _epSdkApi.Invoke<IFirewall>(() =>
            {
                var instance = new Firewall((EppClient)_epSdkClient.Value);
                // The forwarding lambdas read the events when they fire, so handlers added after
                // creation still receive them. The sender passed on is the SDK Firewall, not this
                // wrapper.
                instance.StatusChanged += (sender, args) => StatusChanged?.Invoke(sender, args);
                instance.AppInspectEvent += (sender, args) => AppInspected?.Invoke(sender, args);
                instance.IdsAlertEvent += (sender, args) => IdsAlert?.Invoke(sender, args);
                return instance;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            _firewall = CreateFirewallInstance()
                .Match(
                    instance =>
                    {
                        _epSdkApi.Connected -= OnConnected;
                        return instance;
                    },
                    error =>
                    {
                        // The handler stays subscribed on failure and _firewall stays null, so the
                        // next Connected event retries.
                        _logger.Error("Failed to create Firewall instance");
                        return null;
                    });
        }

        private IFirewall FirewallInstance => _firewall ?? throw new NotConnectedException();
    }
}
