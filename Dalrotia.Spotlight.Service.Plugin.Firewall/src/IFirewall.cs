/*
 * Public contract every firewall backend meets, covering on and off switching, settings, networks,
 * app rules, IP rules and answers to inspections, plus events for status, configuration,
 * inspections and intruder alerts.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    public interface IFirewall
    {
        event EventHandler<FirewallStatus> StatusChanged;
        event EventHandler ConfigurationChanged;
        event EventHandler<AppRuleEventArgs> AppInspected;
        event EventHandler<IpRuleEventArgs> IntruderProtectionAlert;
        event EventHandler IntruderProtectionConfigurationChanged;

        FirewallProviderType ProviderType { get; }
        bool IsSupported { get; }
        bool IsActive { get; }
        string Name { get; }

        bool EnableFirewall();
        bool DisableFirewall();

        /// <summary>
        /// Settings come back as a Maybe, so an empty result is possible and callers must handle
        /// it.
        /// </summary>
        Maybe<FirewallSettings> GetSettings();
        bool SetAutoAllowTrustedApps(bool state);
        bool SetAutoBlockIntruders(bool state);
        bool SetNetworkCategory(Guid networkId, NetworkCategory category);
        IReadOnlyCollection<Network> GetConnectedNetworks();
        string GetConnectionName();

        List<Rule> GetRules();
        /// <summary>
        /// Rule details, like IP rule details below, are also wrapped in Maybe rather than returned
        /// directly.
        /// </summary>
        Maybe<RuleDetails> GetRuleDetails(string ruleId);
        bool AddRule(string path, RuleAction ruleAction);
        bool UpdateRule(string ruleId, RuleAction ruleAction);
        bool RemoveRule(string ruleId);
        bool ClearRules();

        List<IpRule> GetIpRules();
        Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId);
        /// <summary>
        /// Adding an IP rule reports an AddIpRuleResult, while the other mutating calls return only
        /// a bool.
        /// </summary>
        AddIpRuleResult AddIpRule(string ipAddress, RuleAction ruleAction);
        bool UpdateIpRule(string ruleId, RuleAction ruleAction);
        bool RemoveIpRule(string ruleId);
        bool ClearIpRules();

        bool ApplyInspectAnswer(int inspectId, RuleAction ruleAction);
    }
}
