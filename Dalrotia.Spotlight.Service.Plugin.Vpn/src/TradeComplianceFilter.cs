/*
 * Blocks the unsafe Wi-Fi and traffic-limit VPN triggers while the VPN connect feature is not
 * trade compliant, and lets every other trigger through unchanged.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Plugin.Vpn.Interface;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnNotificationFilter))]
    internal sealed class TradeComplianceFilter : IVpnNotificationFilter
    {
        private readonly Lazy<IReactiveProperty<TradeComplianceStatus>> _tradeComplianceStatus;

        private readonly ILogger _logger = LoggerFactory.GetLogger<TradeComplianceFilter>(Component.VpnUi);

        public TradeComplianceFilter(IFeatureTradeComplianceStatusProvider statusProvider)
        {
            // The status is fetched lazily, on the first restricted trigger, because the condition
            // below short-circuits before touching Status for any other name.
            _tradeComplianceStatus = new Lazy<IReactiveProperty<TradeComplianceStatus>>(() =>
                statusProvider.GetStatus(VpnFeature.Connect));
        }

        private IReactiveProperty<TradeComplianceStatus> Status => _tradeComplianceStatus.Value;

        public Maybe<Trigger> Filter(Trigger trigger)
        {
            // For example, vpn_ip_exposed passes whatever the status is, while
            // vpn_unsafe_wifi_detected passes only when Status.Value is Compliant.
            if ((trigger.Name != "vpn_unsafe_wifi_detected" && trigger.Name != "vpn_traffic_limit_reached")
                || Status.Value == TradeComplianceStatus.Compliant)
            {
                return trigger;
            }

            _logger.Warning("Vpn feature is not trade compliant, skipping trigger {TriggerName}", trigger.Name);
            return Maybe<Trigger>.None;
        }
    }
}
