using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Features;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    /// <summary>
    /// On while the product feature set has NcpVpnEventBasedMessagingEnabled; each VPN condition
    /// goes to the messaging service as a product event under the name of its trigger.
    /// </summary>
    [ExportEx(typeof(IVpnFeature))]
    public class VpnFeature : IVpnFeature
    {
        private readonly IReadOnlyProductFeatureSet _featureSet;

        public VpnFeature(IReadOnlyProductFeatureSet featureSet)
        {
            _featureSet = featureSet;
        }

        public bool IsEnabled() => _featureSet.Contains(nameof(Features.Features.NcpVpnEventBasedMessagingEnabled)) == true;

        public string TrafficLimitEventName => TriggerNames.VpnTrafficLimitReached;

        public string UnsafeWifiEventName => TriggerNames.VpnUnsafeWifiDetected;

        public string IpExposedEventName => TriggerNames.VpnIpExposed;

        public string KillSwitchEventName => TriggerNames.VpnKillswitch;
    }
}
