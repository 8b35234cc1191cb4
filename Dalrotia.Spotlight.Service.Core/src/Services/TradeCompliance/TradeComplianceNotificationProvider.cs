/*
 * Turns the trade compliance service's embargo activation into an in-product message trigger, and
 * reports back to that service when the message is closed or cancelled. The trigger is raised only
 * when the main UI application is not running. On both dismissal paths, OnEmbargoConfirmed is
 * called before the base class handles the event.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(INotificationProvider))]
    internal class TradeComplianceNotificationProvider : BaseNotificationProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<TradeComplianceNotificationProvider>();

        private readonly IRunningApplicationDetector _runningApplicationDetector;
        private readonly ITradeComplianceServiceHost _tradeComplianceService;


        public TradeComplianceNotificationProvider(ITradeComplianceServiceHost tradeComplianceService, IRunningApplicationDetector runningApplicationDetector)
        {
            _runningApplicationDetector = runningApplicationDetector;
            _tradeComplianceService = tradeComplianceService;
            // The subscription is made in the constructor, so activations raised before this
            // provider exists are not seen.
            tradeComplianceService.EmbargoActivated += OnEmbargoActive;
        }


        /// <summary>
        /// Cancelling counts as confirmation just as closing does, so the service hears back on
        /// either path.
        /// </summary>
        public override void OnCancelled(Trigger trigger)
        {
            _tradeComplianceService.OnEmbargoConfirmed();
            base.OnCancelled(trigger);
        }


        public override void OnClosed(Trigger trigger)
        {
            _tradeComplianceService.OnEmbargoConfirmed();
            base.OnClosed(trigger);
        }


        private void OnEmbargoActive(object sender, DefaultArgs args)
        {
            _logger.Debug("Trade embargo active");

            // When the main UI is running, no trigger is raised, and so this class makes no
            // OnEmbargoConfirmed call for that activation.
            if (!_runningApplicationDetector.IsApplicationRunning(ProductDefinitions.MainUiFileName))
            {
                _logger.Debug("Trigger embargo IPM");

                var trigger = Trigger.Create("embargo_message");
                RaiseTriggerCreated(trigger);
            }
        }
    }
}
