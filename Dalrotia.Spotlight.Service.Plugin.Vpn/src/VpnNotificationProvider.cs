/*
 * Turns VPN triggers into notification-provider events through the base class: Publish logs a
 * trigger and raises its creation, and Cancel raises its cancellation. OnClosed passes the closed
 * trigger's id to the injected VPN notifier before the base class handles the close. The class is
 * exported both as a general notification provider and as the IPM strategy that the strategy
 * factory returns for any trigger it does not route to NCP.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(INotificationProvider))]
    [ExportEx(typeof(IVpnIpmNotificationStrategy))]
    public class VpnNotificationProvider : BaseNotificationProvider, IVpnIpmNotificationStrategy
    {
        private readonly Common.IVpnNotifier _notifier;
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnNotificationProvider>(Component.Vpn);

        public string Name { get; } = "VpnNotificationProvider";

        public VpnNotificationProvider(Common.IVpnNotifier notifier)
        {
            _logger.Debug("Vpn notification provider created");
            _notifier = notifier;
        }
        public void Cancel(Trigger trigger)
        {
            RaiseTriggerCancelled(trigger);
        }

        public override void OnClosed(Trigger trigger)
        {
            _notifier.OnClosed(trigger.Id);
            base.OnClosed(trigger);
        }

        public void Publish(Trigger trigger)
        {
            _logger.Information("Creating trigger: {Trigger}", trigger);
            RaiseTriggerCreated(trigger);
        }
    }
}
