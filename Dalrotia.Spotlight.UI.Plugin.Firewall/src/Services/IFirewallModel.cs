/*
 * Declares the firewall model that the UI plugin works against. Observable feeds publish
 * configuration changes, on/off status, networks, app rules and IP rules. Synchronous calls change
 * settings, networks and rules, and most of them return a bool. The Refresh methods return
 * nothing, so a caller sees any refreshed data through the matching feed.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Services
{
    internal interface IFirewallModel : IDisposable
    {
        IObservable<Unit> ConfigurationChangedFeed { get; }
        /// <summary>
        /// A bool? can be null as well as true or false, so the status has a third value.
        /// </summary>
        IObservable<bool?> StatusFeed { get; }

        /// <summary>
        /// Each DynamicData change set lists additions, updates and removals, keyed by the
        /// network's Guid.
        /// </summary>
        IObservable<DynamicData.IChangeSet<Network, Guid>> NetworksFeed { get; }
        void RefreshStatus();

        void RefreshNetworks();
        bool TurnOn();
        bool TurnOff();
        bool SetNetworkCategory(Guid networkId, NetworkCategory category);
        Task<bool> TurnOnEndpointProtectionFirewallAsync();
        bool TurnOffEndpointProtectionFirewall();

        string GetConnectionName();
        Maybe<FirewallSettings> GetSettings();
        bool SetAutoAllowTrustedApps(bool state);
        bool SetAutoBlockIntruders(bool state);

        IObservable<DynamicData.IChangeSet<Rule, string>> RulesFeed { get; }

        void RefreshRules();

        Maybe<RuleDetails> GetRuleDetails(string ruleId);

        bool AddRule(string path, RuleAction ruleAction);

        bool UpdateRule(string ruleId, RuleAction action);

        bool RemoveRule(string ruleId);

        bool ClearRules();

        IObservable<DynamicData.IChangeSet<IpRule, string>> IpRulesFeed { get; }

        void RefreshIpRules();

        Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId);

        /// <summary>
        /// This returns a result type rather than a bool. The add-IP-rule dialog's Bind takes the
        /// same type.
        /// </summary>
        AddIpRuleResult AddIpRule(string ipAddress, RuleAction action);

        bool UpdateIpRule(string ruleId, RuleAction action);

        bool RemoveIpRule(string ruleId);

        bool ClearIpRules();
    }
}
