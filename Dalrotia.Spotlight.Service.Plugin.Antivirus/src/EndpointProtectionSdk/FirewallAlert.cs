/*
 * Declares two firewall contracts. IFirewallApi starts, stops and checks the firewall, reports
 * runtime information, and raises status, inspection and intrusion-detection alert events.
 * IFirewallConfiguratorApi edits firewall rules, intrusion-detection rules and related settings,
 * and applies inspection answers. Every operation returns a Functional.Result holding either its
 * value or an EpSdkError.
 */
using Dalrotia.EndpointProtection;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    /// <summary>
    /// The runtime side: three events push status changes and alerts to subscribers, and four
    /// methods query or switch the component, each wrapping its answer in a Result.
    /// </summary>
    public interface IFirewallApi
    {
        event System.EventHandler<ProtectionStatus> StatusChanged;
        event System.EventHandler<FirewallAlert> AppInspected;
        event System.EventHandler<IdsAlert> IdsAlert;

        Functional.Result<bool, EpSdkError> IsActive();
        Functional.Result<bool, EpSdkError> Start();
        Functional.Result<bool, EpSdkError> Stop();
        Functional.Result<FirewallRuntimeInfo, EpSdkError> GetRuntimeInfo();
    }

    /// <summary>
    /// ConfigurationChanged and IdsChanged are plain EventHandlers with no payload, so a listener
    /// learns the new state only by calling the getters below.
    /// </summary>
    public interface IFirewallConfiguratorApi
    {
        event System.EventHandler ConfigurationChanged;
        event System.EventHandler IdsChanged;
        Functional.Result<bool, EpSdkError> EnableEngineAsTrusted();
        Functional.Result<bool, EpSdkError> DisableEngineAsTrusted();
        Functional.Result<string, EpSdkError> GetConnectionName();
        Functional.Result<bool, EpSdkError> GetAutoAllowTrustedApps();
        Functional.Result<bool, EpSdkError> SetAutoAllowTrustedApps(bool state);
        Functional.Result<bool, EpSdkError> GetAutoBlockIntruders();
        Functional.Result<bool, EpSdkError> SetAutoBlockIntruders(bool state);
        /// <summary>
        /// Firewall rules are removed one id at a time, intrusion-detection rules by a list of ids;
        /// both kinds can also be cleared as a whole.
        /// </summary>
        Functional.Result<System.Collections.Generic.List<FirewallRule>, EpSdkError> GetRules();
        Functional.Result<System.Collections.Generic.List<IdsRule>, EpSdkError> IdsGetRules();
        Functional.Result<string, EpSdkError> IdsGetRuleDetails(string ruleId);
        Functional.Result<bool, EpSdkError> IdsAddRule(IdsRule rule);
        Functional.Result<bool, EpSdkError> IdsRemoveRules(System.Collections.Generic.List<string> ruleIds);
        Functional.Result<bool, EpSdkError> IdsClearRules();
        Functional.Result<string, EpSdkError> GetRuleDetails(string ruleId);
        Functional.Result<bool, EpSdkError> AddRule(FirewallRule rule);
        Functional.Result<bool, EpSdkError> UpdateRule(FirewallRule rule);
        Functional.Result<bool, EpSdkError> RemoveRule(string ruleId);
        Functional.Result<bool, EpSdkError> ClearRules();
        Functional.Result<bool, EpSdkError> IdsValidateRemoteAddress(string remoteAddress);
        Functional.Result<bool, EpSdkError> ApplyInspectAnswer(InspectAnswer answer);
        Functional.Result<bool, EpSdkError> ApplyInspectAnswerAsTrusted(InspectAnswer answer);
        
    }
}
