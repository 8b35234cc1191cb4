using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Configuration contract for the firewall and its intrusion detection rules. Reads,
    /// GetRuleDetails, IdsValidateRemoteAddr, GetConnectionName and DumpWfpFilters carry no
    /// security attribute. Every setter and every rule change requires a Trusted caller. Plain
    /// rules and IDS rules are kept as separate lists with separate change events,
    /// ConfigurationChanged and IdsChanged, so clearing one list leaves the other untouched. Rule
    /// removal takes rule ids as strings, not rule objects.
    /// </summary>
    public interface IFirewallConfigurator
    {
        /// <summary>
        /// Firewall enabled state.
        /// </summary>
        bool Enabled { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Telemetry consent state
        /// </summary>
        FirewallTelemetry TelemetryOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Firewall configuration changed.
        /// </summary>
        event EventHandler ConfigurationChanged;
        /// <summary>
        /// Firewall clear statistic.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void ClearStatistics();
        /// <summary>
        /// Firewall clear rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void ClearRules();
        /// <summary>
        /// Firewall update rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void UpdateRules(List<FirewallRule> rules);
        /// <summary>
        /// Firewall add rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void AddRules(List<FirewallRule> rules);
        /// <summary>
        /// Firewall query rules.
        /// </summary>
        List<FirewallRule> GetRules();
        /// <summary>
        /// Firewall query in-depth rule information.
        /// </summary>
        string GetRuleDetails(string ruleId);
        /// <summary>
        /// Firewall remove rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void RemoveRules(List<string> ruleIds);
        /// <summary>
        /// Firewall dump WFP filters (debug utility).
        /// </summary>
        void DumpWfpFilters(string path);
        /// <summary>
        /// Feeds a caller's answer back to a connection inspection request, which is either an
        /// Inspect or a Reinspect as listed in FirewallInspectType. This requires a Trusted caller,
        /// so the attribute must stay on this method.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void ApplyInspectAnswer(InspectAnswer answer);
        /// <summary>
        /// Auto-Allow state.
        /// </summary>
        bool AutoAllowKnownApps { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Exposure Reduction.
        /// </summary>
        bool Reinspect { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Intrusion Detection.
        /// </summary>
        FirewallIdsOptions IdsOptions { get; [SecurityAttribute(SecurityLevel.Trusted)]set; }
        /// <summary>
        /// Intrusion Detection.
        /// </summary>
        List<IdsRule> IdsGetRules();
        /// <summary>
        /// Firewall query in-depth IDS rule information.
        /// </summary>
        string IdsGetRuleDetails(string ruleId);
        /// <summary>
        /// Firewall IDS add rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void IdsAddRules(List<IdsRule> rules);
        /// <summary>
        /// Firewall IDS remove rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void IdsRemoveRules(List<string> ruleIds);
        /// <summary>
        /// Firewall IDS clear rules.
        /// </summary>
        [SecurityAttribute(SecurityLevel.Trusted)]
        void IdsClearRules();
        /// <summary>
        /// Firewall IDS check the rule remote address and common ports.
        /// </summary>
        bool IdsValidateRemoteAddr(string remoteAddr);
        /// <summary>
        /// Firewall IDS rule list changed.
        /// </summary>
        event EventHandler IdsChanged;
        /// <summary>
        /// Firewall get connections name.
        /// </summary>
        string GetConnectionName();
    }
}
