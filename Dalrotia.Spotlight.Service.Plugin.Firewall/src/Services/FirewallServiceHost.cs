/*
 * Serves the firewall to remote clients through the base host's communication channel. Request
 * methods read from or write to the injected IFirewall and wrap each outcome in a response object;
 * setting changes are also tracked and persisted. The constructor links firewall events to this
 * class's public events, then links each public event to SendEvent under the event's name. As a
 * result, every firewall notification, and every event raised here by the background network
 * tasks, reaches clients. Network refresh and category changes run on a thread-pool thread and
 * report back only through those events.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Firewall;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Services
{
    using Common = Dalrotia.Spotlight.Common;

    [ExportEx(typeof(IFirewallServiceHost))]
    internal sealed class FirewallServiceHost : HostBaseService, IFirewallServiceHost
    {
        private readonly IFirewall _firewall;
        private readonly ITaskRunner _taskRunner;
        private readonly IEventTracker _eventTracker;
        private readonly IFirewallSettingsStorage _settingsStorage;
        private readonly IProductFeatureSet _featureSet;

        public FirewallServiceHost(IHostCommunicationService communicationService, IFirewall firewall,
                                   ITaskRunner taskRunner, IEventTracker eventTracker, IFirewallSettingsStorage settingsStorage,
                                   IProductFeatureSet featureSet)
            : base(communicationService)
        {
            _firewall = firewall;
            _taskRunner = taskRunner;
            _eventTracker = eventTracker;
            _settingsStorage = settingsStorage;
            _featureSet = featureSet;

            // Any status other than FirewallStatus.Active is reported as IsRunning = false.
            _firewall.StatusChanged += (sender, args) =>
            {
                StatusChanged?.Invoke(sender, new FirewallStateArgs { IsRunning = args == FirewallStatus.Active });
            };

            // The firewall's own args are dropped, so clients receive no details with this event,
            // only the fact that the configuration changed.
            _firewall.ConfigurationChanged += (sender, args) =>
            {
                ConfigurationChanged?.Invoke(sender, new DefaultArgs());
            };

            _firewall.IntruderProtectionConfigurationChanged += (sender, args) =>
            {
                IntruderProtectionConfigurationChanged?.Invoke(sender, new DefaultArgs());
            };

            // Provider changes come only from a composite firewall. With any other IFirewall, this
            // class never raises FirewallProviderChanged.
            if (_firewall is ICompositeFirewall compositeFirewall)
            {
                compositeFirewall.ProviderChanged += (sender, args) =>
                {
                    FirewallProviderChanged?.Invoke(sender, new FirewallProviderChangedArgs { ProviderType = args });
                };
            }

            // Only InspectId, Name, Path and Updated are copied into the client args. The trust
            // level held in AppInfo is not forwarded.
            _firewall.AppInspected += (sender, args) =>
            {
                FirewallAppInspected?.Invoke(sender, new FirewallAppInspectedArgs
                {
                    InspectId = args.AppRuleInfo.InspectId,
                    Name = args.AppRuleInfo.Name,
                    Path = args.AppRuleInfo.Path,
                    Updated = args.AppRuleInfo.Updated
                });
            };

            // These handlers are added after the forwarding lambdas above. The lambdas read each
            // event field only when they fire, so forwarding to SendEvent covers every event
            // raised after construction.
            NetworkListReady += (_, args) => { SendEvent(nameof(NetworkListReady), args); };
            NetworkProfileChangeFinished += (_, args) => { SendEvent(nameof(NetworkProfileChangeFinished), args); };
            StatusChanged += (_, args) => { SendEvent(nameof(StatusChanged), args); };
            // ConfigurationChanged sends a fresh DefaultArgs rather than the args it received.
            ConfigurationChanged += (_, args) => { SendEvent(nameof(ConfigurationChanged), new DefaultArgs()); };
            IntruderProtectionConfigurationChanged += (_, args) => { SendEvent(nameof(IntruderProtectionConfigurationChanged), args); };
            FirewallProviderChanged += (_, args) => { SendEvent(nameof(FirewallProviderChanged), args); };
            FirewallAppInspected += (_, args) => { SendEvent(nameof(FirewallAppInspected), args); };
        }

        protected override Type ClientServiceType => typeof(IFirewallServiceClient);

        public event EventHandler<NetworkListArgs> NetworkListReady;
        public event EventHandler<NetworkCategoryChangeFinishedArgs> NetworkProfileChangeFinished;
        public event EventHandler<FirewallStateArgs> StatusChanged;
        public event EventHandler<DefaultArgs> ConfigurationChanged;
        public event EventHandler<DefaultArgs> IntruderProtectionConfigurationChanged;
        public event EventHandler<FirewallProviderChangedArgs> FirewallProviderChanged;
        public event EventHandler<FirewallAppInspectedArgs> FirewallAppInspected;

        /// <summary>
        /// The Get methods always report NoError. An exception from the underlying firewall call is
        /// not caught here and leaves the method.
        /// </summary>
        public FirewallProviderResponse GetFirewallProvider()
        {
            return new FirewallProviderResponse()
            {
                Response = Common.Interface.Response.EResponse.NoError,
                ProviderType = _firewall.ProviderType,
                ProviderName = _firewall.Name
            };
        }

        public FirewallSettingsResponse GetSettings()
        {
            return new FirewallSettingsResponse
            {
                Settings = _firewall.GetSettings(),
                Response = Common.Interface.Response.EResponse.NoError
            };
        }

        public Common.Interface.Response.DefaultResponse SetAutoAllowTrustedApps(FirewallSettingArgs args)
        {
            // The setting change is tracked before the firewall is asked, so it is recorded even
            // when the call fails and Error is returned.
            _eventTracker.SettingChanged(new SetSettingArgs<bool>() { Name = "Firewall Auto Allow Trusted Apps", SettingsProviderKey = "Firewall", Value = args.IsEnabled }.ToTrackingProperties());

            if (!_firewall.SetAutoAllowTrustedApps(args.IsEnabled))
            {
                return Common.Interface.Response.DefaultResponse.Error;
            }

            // Storage is written only after the firewall accepted the value, so the stored flag
            // matches the last value that was applied successfully.
            _settingsStorage.IsAutoAllowTrustedApps = args.IsEnabled;

            return Common.Interface.Response.DefaultResponse.Ok;
        }

        public Common.Interface.Response.DefaultResponse SetAutoBlockIntruders(FirewallSettingArgs args)
        {
            _eventTracker.SettingChanged(new SetSettingArgs<bool> { Name = "Firewall Auto Block Intruders", SettingsProviderKey = "Firewall", Value = args.IsEnabled }.ToTrackingProperties());

            if (!_firewall.SetAutoBlockIntruders(args.IsEnabled))
            {
                return Common.Interface.Response.DefaultResponse.Error;
            }

            // Follows the same order as SetAutoAllowTrustedApps: tracking first, then persistence
            // only on success.
            _settingsStorage.IsAutoBlockIntruders = args.IsEnabled;

            return Common.Interface.Response.DefaultResponse.Ok;
        }

        public Common.Interface.Response.DefaultResponse RefreshCurrentNetworks()
        {
            // Ok only means the refresh was started. The network list arrives later through
            // NetworkListReady, which the constructor forwards to clients.
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                var networkListArgs = new NetworkListArgs { Networks = _firewall.GetConnectedNetworks() };
                NetworkListReady?.Invoke(this, networkListArgs);
            });

            return Common.Interface.Response.DefaultResponse.Ok;
        }

        public FirewallConnectionNameResponse GetConnectionName()
        {
            return new FirewallConnectionNameResponse()
            {
                Response = Common.Interface.Response.EResponse.NoError,
                ConnectionName = _firewall.GetConnectionName()
            };
        }

        public FirewallStatusResponse GetStatus()
        {
            return new FirewallStatusResponse()
            {
                Response = Common.Interface.Response.EResponse.NoError,
                IsActive = _firewall.IsActive
            };
        }

        public Common.Interface.Response.DefaultResponse SetNetworkCategory(NetworkCategoryArgs args)
        {
            // Runs in the background like RefreshCurrentNetworks. NetworkProfileChangeFinished
            // carries only the network id and is raised after SetNetworkCategory returns, without
            // any result being checked.
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                _firewall.SetNetworkCategory(args.NetworkId, args.Category);
                NetworkProfileChangeFinished?.Invoke(this, new NetworkCategoryChangeFinishedArgs
                {
                    NetworkId = args.NetworkId
                });
            });

            return Common.Interface.Response.DefaultResponse.Ok;
        }

        public Common.Interface.Response.DefaultResponse SetFirewallState(FirewallStateArgs args)
        {
            // IsRunning true enables the firewall and false disables it. The firewall's bool
            // result becomes Ok or Error.
            bool result = args.IsRunning ? _firewall.EnableFirewall() : _firewall.DisableFirewall();

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public AppRulesResponse GetRules()
        {
            return new AppRulesResponse
            {
                Response = Common.Interface.Response.EResponse.NoError,
                Rules = _firewall.GetRules()
            };
        }

        public AppRuleDetailsResponse GetRuleDetails(RuleDetailsArgs args)
        {
            return new AppRuleDetailsResponse()
            {
                Response = Common.Interface.Response.EResponse.NoError,
                RuleDetails = _firewall.GetRuleDetails(args.RuleId)
            };
        }

        public Common.Interface.Response.DefaultResponse AddRule(AddAppRuleArgs args)
        {

            var result = _firewall.AddRule(args.Path, args.RuleAction);

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse UpdateRule(UpdateRuleArgs args)
        {
            var result = _firewall.UpdateRule(args.RuleId, args.RuleAction);

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse RemoveRule(RemoveRuleArgs args)
        {
            var result = _firewall.RemoveRule(args.RuleId);

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse ClearRules()
        {
            var result = _firewall.ClearRules();

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public IpRulesResponse GetIpRules()
        {
            return new IpRulesResponse
            {
                Response = Common.Interface.Response.EResponse.NoError,
                Rules = _firewall.GetIpRules()
            };
        }

        public IpRuleDetailsResponse GetIpRuleDetails(RuleDetailsArgs args)
        {
            return new IpRuleDetailsResponse()
            {
                Response = Common.Interface.Response.EResponse.NoError,
                RuleDetails = _firewall.GetIpRuleDetails(args.RuleId)
            };
        }

        public Common.Interface.Response.DefaultResponse AddIpRule(AddIpRuleArgs args)
        {
            var result = _firewall.AddIpRule(args.IpAddress, args.RuleAction);
            // Success maps to Ok. IpRangeIsInvalid maps to a newly built response carrying
            // InvalidRange, which lets the client tell a bad range apart from other failures.
            // Every other result maps to Error.
            switch (result)
            {
                case AddIpRuleResult.Success:
                    return Common.Interface.Response.DefaultResponse.Ok;
                case AddIpRuleResult.IpRangeIsInvalid:
                    return new Common.Interface.Response.DefaultResponse() { Response = Common.Interface.Response.EResponse.InvalidRange };
                default:
                    return Common.Interface.Response.DefaultResponse.Error;
            }
        }

        public Common.Interface.Response.DefaultResponse UpdateIpRule(UpdateRuleArgs args)
        {
            var result = _firewall.UpdateIpRule(args.RuleId, args.RuleAction);

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse RemoveIpRule(RemoveRuleArgs args)
        {
            var result = _firewall.RemoveIpRule(args.RuleId);

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse ClearIpRules()
        {
            var result = _firewall.ClearIpRules();

            return result ? Common.Interface.Response.DefaultResponse.Ok : Common.Interface.Response.DefaultResponse.Error;
        }

        public Common.Interface.Response.DefaultResponse EnableFirewallFeature()
        {
            // All three flags are enabled before the composite firewall updates its active
            // firewall, so that step runs with the flags already on. For a non-composite firewall
            // only the flags change, and Ok is returned in both cases.
            _featureSet.Enable("IntegratedFirewall");
            _featureSet.Enable("IntegratedIntruderProtection");
            _featureSet.Enable("IntegratedFirewallSdk");

            if (_firewall is ICompositeFirewall compositeFirewall)
            {
                compositeFirewall.UpdateActiveFirewall();
            }

            return Common.Interface.Response.DefaultResponse.Ok;
        }
    }
}
