/*
 * Forwards VPN triggers as product events through the NCP service host. Publish maps the trigger
 * name to an event name from the VPN feature and sends the trigger parameters as an optional JSON
 * payload. It logs the response and then drops the trigger's stored notification from the
 * notifier.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Rest.Models;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using NcpSendCommandArgs = Dalrotia.Spotlight.Common.Interface.Arguments.NcpSendCommandArgs;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnNcpNotificationStrategy))]
    internal sealed class VpnNcpNotificationProvider : IVpnNcpNotificationStrategy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnNcpNotificationProvider>(Component.Vpn);
        private readonly IVpnNotifier _notifier;
        private readonly IVpnFeature _vpnEventBasedMessagingFeature;
        private readonly INcpServiceHost _ncpService;

        public string Name { get; } = nameof(VpnNcpNotificationProvider);

        public VpnNcpNotificationProvider(
            IVpnNotifier notifier,
            IVpnFeature vpnEventBasedMessagingFeature,
            INcpServiceHost ncpService)
        {
            _notifier = notifier;
            _vpnEventBasedMessagingFeature = vpnEventBasedMessagingFeature;
            _ncpService = ncpService;
        }

        public void Publish(Trigger trigger)
        {
            _logger.Information("Sending NCP VPN Product Event: {Trigger}", trigger);

            // GetEventName runs while the command is built, so an unsupported trigger throws
            // before anything is sent and before OnClosed is called.
            var response = _ncpService.SendCallbackCommand<ProductEventResponse>(new NcpSendCommandArgs
            {
                Message = new CaptureProductEventCommand
                {
                    EventName = GetEventName(trigger.Name),
                    OptionalPayload =
                        trigger.Parameters != null ? JObject.FromObject(trigger.Parameters) : null
                }
            });

            // Every part of the response may be null; the null-conditional chain logs nulls
            // instead of throwing.
            _logger.Debug(
                "Product Event Response: result = {Result} status = {Status}",
                response?.Message?.Result,
                response?.Message?.Payload?.RequestStatus?.Status);

            // The notifier entry is removed after sending, whatever the response was.
            _notifier.OnClosed(trigger.Id);
        }

        /// <summary>
        /// Only these three trigger names are supported; for example, "vpn_ip_exposed" from
        /// IpExposedDetector maps to IpExposedEventName.
        /// </summary>
        private string GetEventName(string triggerName)
        {
            switch (triggerName)
            {
                case "vpn_traffic_limit_reached":
                    return _vpnEventBasedMessagingFeature.TrafficLimitEventName;
                case "vpn_unsafe_wifi_detected":
                    return _vpnEventBasedMessagingFeature.UnsafeWifiEventName;
                case "vpn_ip_exposed":
                    return _vpnEventBasedMessagingFeature.IpExposedEventName;
                default:
                    throw new ArgumentException($"Unsupported trigger name {triggerName}", nameof(triggerName));
            }
        }
    }
}
