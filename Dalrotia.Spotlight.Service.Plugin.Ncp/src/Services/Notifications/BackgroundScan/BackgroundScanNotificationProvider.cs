/*
 * Turns finished background scans into product events. Start subscribes to the scanner's
 * ScanFinished event and Stop unsubscribes, so events are sent only between those calls. Each
 * finished scan is first checked by the suppressor, and only the findings of scans it does not
 * suppress go to the smart-scan event sender.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(IManagedService))]
    internal class BackgroundScanNotificationProvider : IStartStoppable
    {
        private readonly ISmartScanProductEventSender _ncpEventSender;
        private readonly IBackgroundScanner _backgroundScanner;
        private readonly IBackgroundNotificationSuppressor _backgroundNotificationSuppressor;

        private readonly ILogger _logger = LoggerFactory.GetLogger<BackgroundScanNotificationProvider>();


        public BackgroundScanNotificationProvider(IBackgroundScanner backgroundScanner,
            ISmartScanProductEventSender ncpEventSender,
            IBackgroundNotificationSuppressor backgroundNotificationSuppressor)
        {
            _backgroundScanner = backgroundScanner;
            _ncpEventSender = ncpEventSender;
            _backgroundNotificationSuppressor = backgroundNotificationSuppressor;
        }

        public void Start()
        {
            _backgroundScanner.ScanFinished += OnBackgroundScanFinished;
        }

        public void Stop()
        {
            // Removing the same method group detaches the handler added in Start; calling Stop
            // without a prior Start leaves the event unchanged.
            _backgroundScanner.ScanFinished -= OnBackgroundScanFinished;
        }

        private void OnBackgroundScanFinished(object sender, BackgroundScanFinishedEventArgs args)
        {
            if (_backgroundNotificationSuppressor.WillNotificationBeSuppressed(args))
            {
                _logger.Debug("Suppressing notification");
                return;
            }

            // Only the findings are passed on; the rest of the event arguments are used solely for
            // the suppression decision above.
            _ncpEventSender.Send(args.Findings);
        }
    }
}
