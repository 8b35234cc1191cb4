/*
 * Implements the firewall provider on top of the built-in Windows firewall, through
 * IFirewallManager for state and IFirewallNetworkManager for networks. It counts as supported only
 * when no third-party firewall product is registered. Enabling and disabling run on a thread pool
 * thread and report their outcome through StatusChanged. Settings come from the shared settings
 * storage. The rule, IP rule and inspection members report no support by returning false, empty
 * lists, Maybe.None or AddIpRuleResult.Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Firewall;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;
using DryIocAttributes;
using WindowsFirewallHelper;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    [ExportEx(typeof(IWindowsFirewall))]
    internal class WindowsFirewall : IWindowsFirewall
    {
        private readonly IFirewallManager _firewallManager;
        private readonly IFirewallNetworkManager _networkManager;
        private readonly IFirewallSettingsStorage _settingsStorage;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WindowsFirewall>();
        private readonly ITaskRunner _taskRunner;

        public event EventHandler<FirewallStatus> StatusChanged;

        public event EventHandler ConfigurationChanged;
        public event EventHandler IntruderProtectionConfigurationChanged;
        public event EventHandler<AppRuleEventArgs> AppInspected;
        public event EventHandler<IpRuleEventArgs> IntruderProtectionAlert;

        /// <summary>
        /// Unknown signals that another firewall product is registered, which the heartbeat
        /// telemetry uses to report a third-party name.
        /// </summary>
        public FirewallProviderType ProviderType => IsSupported ? FirewallProviderType.Windows : FirewallProviderType.Unknown;

        public bool IsSupported => _firewallManager.RegisteredProducts.Count == 0;

        /// <summary>
        /// First is reached only when IsSupported is false, which means at least one product is
        /// registered, so it has an element.
        /// </summary>
        public string Name => IsSupported ? _firewallManager.Instance.Name : _firewallManager.RegisteredProducts.First().FriendlyName;

        /// <summary>
        /// Reflects only the active profile, so the firewall can read inactive while other profiles
        /// are still enabled.
        /// </summary>
        public bool IsActive => _firewallManager.IsServiceRunning && _firewallManager.Instance.GetActiveProfile().Enable;

        public WindowsFirewall(IFirewallManager firewallManager, IFirewallNetworkManager networkManager, IFirewallSettingsStorage settingsStorage, ITaskRunner taskRunner)
        {
            _firewallManager = firewallManager;
            _networkManager = networkManager;
            _settingsStorage = settingsStorage;
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// Returns true at once, before any change is made. The real outcome arrives later through
        /// StatusChanged: Enabled on success, Disabled if setting the profiles threw.
        /// </summary>
        public bool EnableFirewall()
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                var succeed = SetFirewallState(true);
                StatusChanged?.Invoke(this, succeed ? FirewallStatus.Enabled : FirewallStatus.Disabled);
            });
            return true;
        }

        /// <summary>
        /// Mirrors EnableFirewall: it returns true at once, and StatusChanged later reports
        /// Disabled on success or Enabled on failure.
        /// </summary>
        public bool DisableFirewall()
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                var succeed = SetFirewallState(false);
                StatusChanged?.Invoke(this, succeed ? FirewallStatus.Disabled : FirewallStatus.Enabled);
            });
            return true;
        }

        /// <summary>
        /// Built from the stored settings rather than read from Windows, since the two setters
        /// below change nothing and return false.
        /// </summary>
        public Maybe<FirewallSettings> GetSettings()
        {
            return new FirewallSettings
            {
                AutoAllowTrustedApps = _settingsStorage.IsAutoAllowTrustedApps,
                AutoBlockIntruders = _settingsStorage.IsAutoBlockIntruders
            };
        }

        public bool SetAutoAllowTrustedApps(bool state)
        {
            return false;
        }

        public bool SetAutoBlockIntruders(bool state)
        {
            return false;
        }

        public bool SetNetworkCategory(Guid networkId, NetworkCategory category)
        {
            return _networkManager.SetNetworkCategory(networkId, category);
        }

        public System.Collections.Generic.IReadOnlyCollection<Network> GetConnectedNetworks()
        {
            return _networkManager.GetConnectedNetworks();
        }

        public string GetConnectionName()
        {
            // No connection name is provided by this provider.
            return string.Empty;
        }

        public List<Rule> GetRules()
        {
            return new List<Rule>();
        }

        public Maybe<RuleDetails> GetRuleDetails(string ruleId)
        {
            return Maybe.None;
        }

        public bool AddRule(string path, RuleAction ruleAction)
        {
            return false;
        }

        public bool UpdateRule(string ruleId, RuleAction ruleAction)
        {
            return false;
        }

        public bool RemoveRule(string ruleId)
        {
            return false;
        }

        public bool ClearRules()
        {
            return false;
        }

        public bool ApplyInspectAnswer(int inspectId, RuleAction ruleAction)
        {
            return false;
        }

        public List<IpRule> GetIpRules()
        {
            return new List<IpRule>();
        }

        public Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId)
        {
            return Maybe.None;
        }

        public AddIpRuleResult AddIpRule(string ipAddress, RuleAction ruleAction)
        {
            return AddIpRuleResult.Error;
        }

        public bool UpdateIpRule(string ruleId, RuleAction ruleAction)
        {
            return false;
        }

        public bool RemoveIpRule(string ruleId)
        {
            return false;
        }

        public bool ClearIpRules()
        {
            return false;
        }

        /// <summary>
        /// Sets every profile to the same state. Any exception is logged and turned into false,
        /// which the callers above report as the opposite status.
        /// </summary>
        private bool SetFirewallState(bool state)
        {
            try
            {
                _firewallManager.Instance.Profiles.ForEach(p => p.Enable = state);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to set Windows Firewall state to {State}", state);
                return false;
            }
        }
    }
}
