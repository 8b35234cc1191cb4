/*
 * Reports VPN feature enablement and names four events: traffic limit, unsafe Wi-Fi, exposed IP
 * and kill switch.
 */
namespace Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging
{
    public interface IVpnFeature
    {
        bool IsEnabled();

        string TrafficLimitEventName { get; }

        string UnsafeWifiEventName { get; }

        string IpExposedEventName { get; }

        string KillSwitchEventName { get; }
    }
}
