/*
 * Wraps the SDK firewall for the plugin. Start, stop, the active state and the runtime counters go
 * through _epSdkApi.Invoke and come back as Result values. The SDK's status, app-inspection and
 * intrusion events are re-raised as plugin-side events with converted arguments. The SDK Firewall
 * object is created eagerly in the constructor; if that fails, the class waits for Connected and
 * retries. Every call except StopAsTrusted goes through the cached instance, which throws
 * NotConnectedException while it is null.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using MessageRpc.Net;
using Serilog;
using FirewallAlert = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallAlert;
using FirewallRuntimeInfo = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallRuntimeInfo;
using ProtectionStatus = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.ProtectionStatus;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class FirewallApi : IFirewallApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallApi>(Component.Antivirus);

        public FirewallApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // CreateFirewallInstance reads both fields assigned just above, so this call must stay
            // after them. The instance is created now rather than on first use. On failure the
            // Connected handler is attached and _firewall stays null.
            _firewall = CreateFirewallInstance()
                .Match(instance => instance, error =>
                {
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
            // Copies the SDK runtime info field by field into the plugin's own
            // FirewallRuntimeInfo.
            return _epSdkApi.Invoke(() => ToFirewallRuntimeInfo(FirewallInstance.RuntimeInfo()));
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
            // Uses a separate Firewall over the recorder from InvokeAsTrusted. It does not touch
            // _firewall and gets no event wiring, so it does not depend on the cached instance
            // being set.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var firewall = new Firewall((MessageRecorder)messageRecorder);
                firewall.Stop();
                return true;
            });
        }

        /// <summary>
        /// These three events are raised from the handlers attached in CreateFirewallInstance. With
        /// no subscribers, the ?. calls raise nothing.
        /// </summary>
        public event EventHandler<ProtectionStatus> StatusChanged;
        public event EventHandler<FirewallAlert> AppInspected;
        public event EventHandler<IpAlert> IpAlert;

        private void OnConnected(object sender, EventArgs e)
        {
            // Unlike the configurator's lazy builder, this creates the instance as soon as
            // Connected fires. Success detaches the handler; failure leaves it attached for the
            // next Connected event.
            _firewall = CreateFirewallInstance()
                .Match(instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                }, error =>
                {
                    _logger.Error("Failed to create Firewall instance");
                    return null;
                });
        }

        private Result<IFirewall, EpSdkError> CreateFirewallInstance()
        {
            return _epSdkApi.Invoke(() =>
            {
                var firewall = new Firewall((EppClient)_epSdkClient);
                // Handlers are attached to each new instance, so events keep flowing after
                // OnConnected replaces _firewall. Each lambda reads the event field when it fires,
                // so it picks up subscribers added later.
                firewall.StatusChanged += (sender, args) => StatusChanged?.Invoke(sender, (ProtectionStatus)args);
                firewall.AppInspectEvent += (sender, args) => AppInspected?.Invoke(sender, ToFirewallAlert(args));
                firewall.IdsAlertEvent += (sender, args) => IpAlert?.Invoke(sender, ToIpAlert(args));
                return (IFirewall)firewall;
            });
        }

        private IFirewall FirewallInstance
        {
            // Null means neither the constructor nor a Connected retry managed to create the
            // firewall.
            get => _firewall ?? throw new NotConnectedException();
        }

        private FirewallRuntimeInfo ToFirewallRuntimeInfo(Dalrotia.EndpointProtection.FirewallRuntimeInfo firewallRuntimeInfo)
        {
            return new FirewallRuntimeInfo
            {
                IsRunning = firewallRuntimeInfo.IsRunning,
                SensorEnabled = firewallRuntimeInfo.SensorEnabled,
                InspectorEnabled = firewallRuntimeInfo.InspectorEnabled,
                IntrusionEnabled = firewallRuntimeInfo.IntrusionEnabled,
                SensorEvents = firewallRuntimeInfo.SensorEvents,
                InspectorEvents = firewallRuntimeInfo.InspectorEvents,
                IntrusionEvents = firewallRuntimeInfo.IntrusionEvents
            };
        }

        private FirewallAlert ToFirewallAlert(Dalrotia.EndpointProtection.FirewallAlert firewallAlert)
        {
            return new FirewallAlert
            {
                InspectId = firewallAlert.InspectId,
                InspectType = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallInspectType)firewallAlert.InspectType,
                RuleId = firewallAlert.RuleId,
                Name = firewallAlert.Name,
                ProductName = firewallAlert.ProductName,
                Company = firewallAlert.Company,
                Version = firewallAlert.Version,
                ProductVersion = firewallAlert.ProductVersion,
                Copyright = firewallAlert.Copyright,
                Comments = firewallAlert.Comments,
                Path = firewallAlert.Path,
                LastWriteTime = firewallAlert.LastWriteTime,
                Pid = firewallAlert.Pid,
                CommandLine = firewallAlert.CommandLine,
                ParentPid = firewallAlert.ParentPid,
                ParentPath = firewallAlert.ParentPath,
                Sha256 = firewallAlert.Sha256,
                Size = firewallAlert.Size,
                DigitalSignatures = firewallAlert.DigitalSignatures
            };
        }

        private IpAlert ToIpAlert(Dalrotia.EndpointProtection.IdsAlert ipAlert)
        {
            return new IpAlert
            {
                Time = ipAlert.Time,
                Type = (IpIncidentType)ipAlert.Type,
                LocalAddress = ipAlert.LocalAddress,
                LocalMac = ipAlert.LocalMac,
                RemoteAddr = ipAlert.RemoteAddr,
                RemoteDomain = ipAlert.RemoteDomain,
                RuleId = ipAlert.RuleId,
                Details = ipAlert.Details
            };
        }

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Not readonly because OnConnected replaces it after a reconnect. It stays null until some
        /// creation attempt succeeds.
        /// </summary>
        private IFirewall _firewall;
    }
}
