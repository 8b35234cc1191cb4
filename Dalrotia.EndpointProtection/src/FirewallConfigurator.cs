using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Firewall rules and intrusion detection settings of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class FirewallConfigurator : Proxy<IFirewallConfigurator>, IFirewallConfigurator
    {
        public FirewallConfigurator(IMessenger messenger) : base(messenger)
        {
        }

        public bool Enabled { get => Get<bool>(nameof(Enabled)); set => Set(nameof(Enabled), value); }
        public FirewallTelemetry TelemetryOptions { get => Get<FirewallTelemetry>(nameof(TelemetryOptions)); set => Set(nameof(TelemetryOptions), value); }
        public event EventHandler ConfigurationChanged { add => Subscribe(nameof(ConfigurationChanged), value); remove => Unsubscribe(nameof(ConfigurationChanged), value); }
        public void ClearStatistics() => Call(nameof(ClearStatistics));
        public void ClearRules() => Call(nameof(ClearRules));
        public void UpdateRules(List<FirewallRule> rules) => Call(nameof(UpdateRules), rules);
        public void AddRules(List<FirewallRule> rules) => Call(nameof(AddRules), rules);
        public List<FirewallRule> GetRules() => Call<List<FirewallRule>>(nameof(GetRules));
        public string GetRuleDetails(string ruleId) => Call<string>(nameof(GetRuleDetails), ruleId);
        public void RemoveRules(List<string> ruleIds) => Call(nameof(RemoveRules), ruleIds);
        public void DumpWfpFilters(string path) => Call(nameof(DumpWfpFilters), path);
        public void ApplyInspectAnswer(InspectAnswer answer) => Call(nameof(ApplyInspectAnswer), answer);
        public bool AutoAllowKnownApps { get => Get<bool>(nameof(AutoAllowKnownApps)); set => Set(nameof(AutoAllowKnownApps), value); }
        public bool Reinspect { get => Get<bool>(nameof(Reinspect)); set => Set(nameof(Reinspect), value); }
        public FirewallIdsOptions IdsOptions { get => Get<FirewallIdsOptions>(nameof(IdsOptions)); set => Set(nameof(IdsOptions), value); }
        public List<IdsRule> IdsGetRules() => Call<List<IdsRule>>(nameof(IdsGetRules));
        public string IdsGetRuleDetails(string ruleId) => Call<string>(nameof(IdsGetRuleDetails), ruleId);
        public void IdsAddRules(List<IdsRule> rules) => Call(nameof(IdsAddRules), rules);
        public void IdsRemoveRules(List<string> ruleIds) => Call(nameof(IdsRemoveRules), ruleIds);
        public void IdsClearRules() => Call(nameof(IdsClearRules));
        public bool IdsValidateRemoteAddr(string remoteAddr) => Call<bool>(nameof(IdsValidateRemoteAddr), remoteAddr);
        public event EventHandler IdsChanged { add => Subscribe(nameof(IdsChanged), value); remove => Unsubscribe(nameof(IdsChanged), value); }
        public string GetConnectionName() => Call<string>(nameof(GetConnectionName));
    }
}
