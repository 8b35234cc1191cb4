/*
 * Picks how a VPN trigger is delivered. Create returns the NCP strategy only when the event-based
 * messaging feature is enabled and the trigger's name is one of three supported event names; in
 * every other case it returns the IPM strategy. Both strategies are injected once, so each call
 * hands back one of the same two instances.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using DryIocAttributes;
using System.Collections.Generic;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnNotificationStrategyFactory))]
    internal sealed class VpnNotificationStrategyFactory : IVpnNotificationStrategyFactory
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnNotificationStrategyFactory>(Component.Vpn);
        private readonly IVpnFeature _vpnEventBasedMessagingFeature;
        private readonly IVpnNotificationStrategy _ncpStrategy;
        private readonly IVpnNotificationStrategy _ipmStrategy;

        /// <summary>
        /// Names are matched by exact, case-sensitive equality against Trigger.Name, because the
        /// set uses the default string comparer. Any other name, including null, goes to IPM.
        /// </summary>
        private readonly HashSet<string> _ncpSupportedEventNames = new HashSet<string>
        {
            "vpn_traffic_limit_reached",
            "vpn_unsafe_wifi_detected",
            "vpn_ip_exposed"
        };

        public VpnNotificationStrategyFactory(IVpnFeature vpnEventBasedMessagingFeature, IVpnNcpNotificationStrategy ncpStrategy, IVpnIpmNotificationStrategy ipmStrategy)
        {
            _vpnEventBasedMessagingFeature = vpnEventBasedMessagingFeature;
            _ncpStrategy = ncpStrategy;
            _ipmStrategy = ipmStrategy;
        }

        public IVpnNotificationStrategy Create(Trigger trigger)
        {
            if (IsNcpTrigger(trigger))
            {
                return _ncpStrategy;
            }

            return _ipmStrategy;
        }


        private bool IsNcpTrigger(Trigger trigger)
        {
            // The feature flag is checked on every call, so turning it on or off changes routing
            // for later triggers without rebuilding the factory.
            if (_vpnEventBasedMessagingFeature.IsEnabled() && _ncpSupportedEventNames.Contains(trigger.Name))
            {
                _logger.Debug("NCP EBM is enabled for VPN, and event name {Trigger} is supported", trigger);
                return true;
            }

            _logger.Debug("Using IPM for Vpn Event {Trigger}", trigger);
            return false;
        }
    }
}
