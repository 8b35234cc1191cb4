/*
 * Contract for a firewall service, grouped into provider, network, status and settings calls, then
 * application rules, then IP rules. Calls return response objects directly, while seven events
 * report changes. Network data appears only in the NetworkListReady event payload, because no
 * method returns it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Response;

namespace Dalrotia.Spotlight.Plugin.Firewall.Common.Services
{
    public interface IFirewallServiceBase
    {
        event EventHandler<NetworkListArgs> NetworkListReady;
        event EventHandler<NetworkCategoryChangeFinishedArgs> NetworkProfileChangeFinished;
        event EventHandler<FirewallStateArgs> StatusChanged;
        event EventHandler<DefaultArgs> ConfigurationChanged;
        event EventHandler<DefaultArgs> IntruderProtectionConfigurationChanged;
        event EventHandler<FirewallProviderChangedArgs> FirewallProviderChanged;
        event EventHandler<FirewallAppInspectedArgs> FirewallAppInspected;

        FirewallProviderResponse GetFirewallProvider();
        DefaultResponse RefreshCurrentNetworks();
        FirewallConnectionNameResponse GetConnectionName();
        FirewallStatusResponse GetStatus();
        DefaultResponse SetNetworkCategory(NetworkCategoryArgs args);
        DefaultResponse SetFirewallState(FirewallStateArgs args);
        FirewallSettingsResponse GetSettings();
        DefaultResponse SetAutoAllowTrustedApps(FirewallSettingArgs args);
        DefaultResponse SetAutoBlockIntruders(FirewallSettingArgs args);

        /// <summary>
        /// App rules are addressed by string RuleId; UpdateRule and UpdateIpRule share
        /// UpdateRuleArgs, so the method chosen, not the argument, decides which rule set is
        /// touched.
        /// </summary>
        AppRulesResponse GetRules();
        AppRuleDetailsResponse GetRuleDetails(RuleDetailsArgs args);
        DefaultResponse AddRule(AddAppRuleArgs args);
        DefaultResponse UpdateRule(UpdateRuleArgs args);
        DefaultResponse RemoveRule(RemoveRuleArgs args);
        DefaultResponse ClearRules();

        /// <summary>
        /// IP rule calls match the app rule calls one for one, reusing RuleDetailsArgs,
        /// UpdateRuleArgs and RemoveRuleArgs.
        /// </summary>
        IpRulesResponse GetIpRules();
        IpRuleDetailsResponse GetIpRuleDetails(RuleDetailsArgs args);
        DefaultResponse AddIpRule(AddIpRuleArgs args);
        DefaultResponse UpdateIpRule(UpdateRuleArgs args);
        DefaultResponse RemoveIpRule(RemoveRuleArgs args);
        DefaultResponse ClearIpRules();

        DefaultResponse EnableFirewallFeature();
    }
}
