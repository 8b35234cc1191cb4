/*
 * Implements IFirewall fully in memory. App rules, IP rules, networks and two settings flags live
 * in fields seeded at construction, and no system firewall is touched. Mutating calls update those
 * collections at once and return, then raise the matching change event from a Task.Run after a
 * two-second delay, so a listener hears of a change after the caller already has its result. The
 * lists are handed out directly, so callers see, and can alter, the same instances the class uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Services
{
    internal class FakeFirewall : IFirewall
    {
        /// <summary>
        /// Seed rules, looked up by Id through GetRule. Each Id is non-null, and rules added later
        /// get Guid strings, so a null ruleId never matches.
        /// </summary>
        private readonly List<Rule> _rules = new List<Rule>
        {
            new Rule("sihclient", RuleAction.Allow, "App 1", "C:\\Windows\\System32\\sihclient.exe", TrustLevel.None, AppCategory.Other),
            new Rule("some rule id 1", RuleAction.Block, "App 2", "one.exe", TrustLevel.Certificate, AppCategory.Unknown),
            new Rule("some rule id 2", RuleAction.Ask, "App 3", "two.exe", TrustLevel.None, AppCategory.Other),
            new Rule("some rule id 3", RuleAction.Allow, "App 4", "three.exe", TrustLevel.None, AppCategory.Other),
            new Rule("some rule id 4", RuleAction.Block, "App 5", "four.exe", TrustLevel.None, AppCategory.Other),
            new Rule("some rule id 5", RuleAction.Ask, "App 6", "five.exe", TrustLevel.None, AppCategory.Other),
            new Rule("some rule id 6", RuleAction.Allow, "App 7", "six.exe", TrustLevel.None, AppCategory.Other)
        };

        /// <summary>
        /// Starts empty and only AddIpRule fills it.
        /// </summary>
        private readonly List<IpRule> _ipRules = new List<IpRule>();

        /// <summary>
        /// NetworkId is a new Guid for each instance, so callers must read IDs from
        /// GetConnectedNetworks before calling SetNetworkCategory.
        /// </summary>
        private readonly List<Network> _networks = new List<Network>
        {
            new Network
            {
                Category = NetworkCategory.Private,
                IsConnected = true,
                Name = "Some Network 1",
                NetworkId = Guid.NewGuid()
            },
            new Network
            {
                Category = NetworkCategory.Public,
                IsConnected = false,
                Name = "Some Network 2",
                NetworkId = Guid.NewGuid()
            },
            new Network
            {
                Category = NetworkCategory.Domain,
                IsConnected = false,
                Name = "Some Network 3",
                NetworkId = Guid.NewGuid()
            }
        };

        /// <summary>
        /// Read by GetSettings and changed only by the two setters, which always succeed and raise
        /// no event.
        /// </summary>
        private bool _autoAllowTrustedApps = true;
        private bool _autoBlockIntruders = true;

        /// <summary>
        /// Always the local interface, so the issue resolver's scan depends only on IsActive and
        /// its resolve always reaches EnableFirewall.
        /// </summary>
        public FirewallProviderType ProviderType => FirewallProviderType.LocalInterface;

        /// <summary>
        /// Starts active and changes only through EnableFirewall and DisableFirewall.
        /// </summary>
        public bool IsActive { get; private set; } = true;

        public bool IsSupported => false;

        public string? Name => null;

        public event EventHandler<FirewallStatus>? StatusChanged;
        public event EventHandler? ConfigurationChanged;
        public event EventHandler? IntruderProtectionConfigurationChanged;
        public event EventHandler<AppRuleEventArgs>? AppInspected;
        public event EventHandler<IpRuleEventArgs>? IntruderProtectionAlert;

        /// <summary>
        /// IsActive is already true when this returns, while StatusChanged(Active) fires about two
        /// seconds later on a pool thread. Each call schedules its own event, so two calls produce
        /// two events.
        /// </summary>
        public bool EnableFirewall()
        {
            IsActive = true;
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                StatusChanged?.Invoke(this, FirewallStatus.Active);
            });
            return true;
        }

        /// <summary>
        /// Mirrors EnableFirewall: the flag flips at once and the Inactive event follows after the
        /// delay.
        /// </summary>
        public bool DisableFirewall()
        {
            IsActive = false;
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                StatusChanged?.Invoke(this, FirewallStatus.Inactive);
            });
            return true;
        }

        /// <summary>
        /// Builds a new settings object from the current flags on each call. An implicit conversion
        /// wraps it in Maybe.
        /// </summary>
        public Maybe<FirewallSettings> GetSettings()
        {
            return new FirewallSettings
                       {
                           AutoAllowTrustedApps = _autoAllowTrustedApps,
                           AutoBlockIntruders = _autoBlockIntruders
                       };
        }

        public bool SetAutoAllowTrustedApps(bool state)
        {
            _autoAllowTrustedApps = state;
            return true;
        }

        public bool SetAutoBlockIntruders(bool state)
        {
            _autoBlockIntruders = state;
            return true;
        }

        /// <summary>
        /// Changes the shared Network object in place, so lists already returned by
        /// GetConnectedNetworks show the new category. An unknown id returns false, and no event is
        /// raised either way.
        /// </summary>
        public bool SetNetworkCategory(Guid networkId, NetworkCategory category)
        {
            var network = _networks.FirstOrDefault(net => net.NetworkId == networkId);
            if (network == null) return false;
            network.Category = category;
            return true;
        }

        public IReadOnlyCollection<Network> GetConnectedNetworks()
        {
            return _networks;
        }

        public string? GetConnectionName()
        {
            return null;
        }

        /// <summary>
        /// Returns the live list, so changes made through it bypass NotifyConfigurationChanged.
        /// </summary>
        public List<Rule> GetRules() => _rules;

        /// <summary>
        /// Both timestamps are the current time in round-trip "O" format. The other descriptive
        /// fields are fixed values apart from the rule's description and path.
        /// </summary>
        public Maybe<RuleDetails> GetRuleDetails(string? ruleId)
        {
            var rule = GetRule(ruleId);
            return rule == null
                       ? null
                       : new RuleDetails(
                             DateTime.Now.ToString("O"),
                             rule.Description,
                             "some product",
                             "some company",
                             "1.2.3",
                             "4.5.6",
                             rule.AppPath,
                             DateTime.Now.ToString("O"),
                             SignatureState.Undefined,
                             null,
                             null,
                             null,
                             null,
                             null);
        }

        /// <summary>
        /// Each call adds a new rule with a Guid id, even for a path already present, so the same
        /// path can appear twice.
        /// </summary>
        public bool AddRule(string? path, RuleAction ruleAction)
        {
            _rules.Add(new Rule(Guid.NewGuid().ToString(), ruleAction, string.Empty, path, TrustLevel.None, AppCategory.Unknown));
            NotifyConfigurationChanged();
            return true;
        }

        public bool UpdateRule(string ruleId, RuleAction ruleAction)
        {
            var rule = GetRule(ruleId);
            if (rule == null) return false;

            // Replaces the rule at its index with a copy that keeps the id and every other field,
            // changing only the action.
            _rules[_rules.IndexOf(rule)] = new Rule(rule.Id, ruleAction, rule.Description, rule.AppPath, rule.TrustLevel, rule.AppCategory);
            NotifyConfigurationChanged();
            return true;
        }

        public bool RemoveRule(string? ruleId)
        {
            var rule = GetRule(ruleId);
            // The event is scheduled even when no rule matches. The two-second delay means the
            // removal below has already happened when it fires.
            NotifyConfigurationChanged();

            return rule != null && _rules.Remove(rule);
        }

        /// <summary>
        /// Empties the list without raising ConfigurationChanged.
        /// </summary>
        public bool ClearRules()
        {
            _rules.Clear();
            return true;
        }

        public List<IpRule> GetIpRules() => _ipRules;

        public Maybe<IpRuleDetails> GetIpRuleDetails(string? ruleId)
        {
            var rule = GetIpRule(ruleId);
            return rule == null
                       ? null
                       : new IpRuleDetails(
                             ruleId!,
                             rule.IpAddress,
                             rule.LastModified,
                             IncidentType.PortScan,
                             "{D2DF5CAD-A609-4B0E-BC76-015100F96289}",
                             "Some Network",
                             new List<PortDetails>
                                 {
                                     new PortDetails(5555, PortType.UserModeListen, PortFlags.Microsoft)
                                 });
        }

        public AddIpRuleResult AddIpRule(string ipAddress, RuleAction ruleAction)
        {
            // Unparsable text such as "abc" returns InvalidAddress without adding a rule or
            // raising an event.
            if (!System.Net.IPAddress.TryParse(ipAddress, out var address))
            {
                return AddIpRuleResult.InvalidAddress;
            }

            // Stores the normalized form, so "0:0:0:0:0:0:0:1" is kept as "::1". No duplicate
            // check is made.
            _ipRules.Add(new IpRule(Guid.NewGuid().ToString(), address.ToString(), DateTime.Now, ruleAction));
            NotifyIntruderProtectionConfigurationChanged();
            return AddIpRuleResult.Success;
        }

        public bool UpdateIpRule(string ruleId, RuleAction ruleAction)
        {
            var rule = GetIpRule(ruleId);
            if (rule == null) return false;

            // Replaces the entry with a copy whose LastModified is now, keeping its id and
            // address.
            _ipRules[_ipRules.IndexOf(rule)] = new IpRule(rule.Id, rule.IpAddress, DateTime.Now, ruleAction);
            NotifyIntruderProtectionConfigurationChanged();
            return true;
        }

        public bool RemoveIpRule(string? ruleId)
        {
            var rule = GetIpRule(ruleId);
            // As in RemoveRule, the event is raised whether or not the id matched.
            NotifyIntruderProtectionConfigurationChanged();

            return rule != null && _ipRules.Remove(rule);
        }

        public bool ClearIpRules()
        {
            _ipRules.Clear();
            return true;
        }

        /// <summary>
        /// Raises AppInspected with empty arguments and returns false, whatever the id and action.
        /// </summary>
        public bool ApplyInspectAnswer(int inspectId, RuleAction ruleAction)
        {
            AppInspected?.Invoke(this, new AppRuleEventArgs());
            return false;
        }

        private Rule? GetRule(string? ruleId) => _rules.FirstOrDefault(r => r.Id == ruleId);

        private IpRule? GetIpRule(string? ruleId) => _ipRules.FirstOrDefault(r => r.Id == ruleId);

        /// <summary>
        /// Nothing awaits the task, so the caller returns at once. Three quick edits schedule three
        /// separate ConfigurationChanged events.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                ConfigurationChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private void NotifyIntruderProtectionConfigurationChanged()
        {
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
                IntruderProtectionConfigurationChanged?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
