using System;
using System.Collections.Generic;
using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Exploit protection driver and connection inspection of the endpoint protection service.
    /// Each member is one call to the service, sent through the messenger (an EppClient, or a
    /// MessageRecorder for elevated calls).
    /// </summary>
    public class Firewall : Proxy<IFirewall>, IFirewall
    {
        public Firewall(IMessenger messenger) : base(messenger)
        {
        }

        public void Start() => Call(nameof(Start));
        public void Stop() => Call(nameof(Stop));
        public bool IsActive() => Call<bool>(nameof(IsActive));
        public FirewallRuntimeInfo RuntimeInfo() => Call<FirewallRuntimeInfo>(nameof(RuntimeInfo));
        public void StartNetworkSensor() => Call(nameof(StartNetworkSensor));
        public void StopNetworkSensor() => Call(nameof(StopNetworkSensor));
        public void SetConnectionInspectEnabled(bool enable) => Call(nameof(SetConnectionInspectEnabled), enable);
        public void SetConnectionInspectRules(List<ConnectionRule> allowRules, List<ConnectionRule> blockRules) => Call(nameof(SetConnectionInspectRules), allowRules, blockRules);
        public void SetConnectionInspectTimeout(UInt64 timeout, RuleAction action) => Call(nameof(SetConnectionInspectTimeout), timeout, action);
        public void SetConnectionInspectResult(string inspectId, RuleAction action) => Call(nameof(SetConnectionInspectResult), inspectId, action);
        public event EventHandler<ProtectionStatus> StatusChanged { add => Subscribe(nameof(StatusChanged), value); remove => Unsubscribe(nameof(StatusChanged), value); }
        public event EventHandler<FirewallAlert> AppInspectEvent { add => Subscribe(nameof(AppInspectEvent), value); remove => Unsubscribe(nameof(AppInspectEvent), value); }
        public event EventHandler<ConnectionAlert> ConnectionInspectEvent { add => Subscribe(nameof(ConnectionInspectEvent), value); remove => Unsubscribe(nameof(ConnectionInspectEvent), value); }
        public event EventHandler<FirewallAlert> NetMessageEvent { add => Subscribe(nameof(NetMessageEvent), value); remove => Unsubscribe(nameof(NetMessageEvent), value); }
        public event EventHandler<IdsAlert> IdsAlertEvent { add => Subscribe(nameof(IdsAlertEvent), value); remove => Unsubscribe(nameof(IdsAlertEvent), value); }
        public String FirewallEventsStartEnumeration(String filter) => Call<String>(nameof(FirewallEventsStartEnumeration), filter);
        public List<String> FirewallEventsNext(String enumToken, Int32 maxItems) => Call<List<String>>(nameof(FirewallEventsNext), enumToken, maxItems);
        public Boolean FirewallEventsSeek(String enumToken, Int32 skip) => Call<Boolean>(nameof(FirewallEventsSeek), enumToken, skip);
        public void FirewallEventsStopEnumeration(String enumToken) => Call(nameof(FirewallEventsStopEnumeration), enumToken);
    }
}
