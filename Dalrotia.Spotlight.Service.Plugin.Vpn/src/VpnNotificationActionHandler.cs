/*
 * Passes user actions on VPN-sourced notifications back to the client through the notifier.
 * CanHandle accepts every VPN trigger except those whose command is VpnUpgradeTraffic.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using DryIocAttributes;
using ILogger = Serilog.ILogger;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class VpnNotificationActionHandler : INotificationActionHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnNotificationActionHandler>(Component.Vpn);

        private readonly IVpnNotifier _notifier;

        public VpnNotificationActionHandler(IVpnNotifier notifier)
        {
            _notifier = notifier;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            return trigger.Source == VpnTriggerSource.Value &&
                   action.Command != "VpnUpgradeTraffic";
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            _logger.Information("Performing notification action - trigger: {Trigger}, action: {Command}", trigger, action.Command);

            // The trigger id is the key under which the notifier stored the notification. No
            // action parameter is passed, so ActionParam in the outgoing message is null.
            _notifier.PerformAction(trigger.Id, action.Command);
        }
    }
}
