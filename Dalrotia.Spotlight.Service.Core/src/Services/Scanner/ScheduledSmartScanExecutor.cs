/*
 * Scheduler executor that starts a hidden smart scan when the product feature, the user setting
 * and the absence of a running main UI all allow it. While the scan runs, it publishes a "smart
 * scan in progress" notification trigger. Execute starts the scan through IScheduledSmartScan and
 * swaps any earlier trigger for a new one. The ScanFinished subscription made in the constructor
 * withdraws that trigger and activates the results if the UI process is running.
 * _inProgressNotification is the state that Execute and the finish handler share.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIoc;
using DryIocAttributes;
using Serilog;
using System.ServiceProcess;
using System;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(ISchedulerExecutor)), ExportEx(typeof(INotificationProvider))]
    public class ScheduledSmartScanExecutor : BaseNotificationProvider, ISchedulerExecutor
    {
        /// <summary>
        /// Looked up from the shared executor table by the ScheduledSmartScan entry, so the
        /// scheduler can route this task type here.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.ScheduledSmartScan];

        private readonly ILogger _logger = LoggerFactory.GetLogger<ScheduledSmartScanExecutor>();
        private readonly IRunningApplicationDetector _runningApplicationDetector;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        private readonly IScheduledSmartScan _scheduledSmartScan;
        private readonly IReadOnlyGlobalSettings _globalSettings;
        /// <summary>
        /// The trigger currently published, or null when none is showing.
        /// </summary>
        private Trigger _inProgressNotification;

        public ScheduledSmartScanExecutor(IRunningApplicationDetector runningApplicationDetector, IReadOnlyProductFeatureSet productFeatureSet, IReadOnlyGlobalSettings globalSettings, IScheduledSmartScan scheduledSmartScan)
        {
            _runningApplicationDetector = runningApplicationDetector;
            _productFeatureSet = productFeatureSet;
            _globalSettings = globalSettings;
            _scheduledSmartScan = scheduledSmartScan;
            // Subscribed once here rather than in Execute, so repeated runs do not stack handlers
            // on the shared scan object.
            _scheduledSmartScan.ScanFinished += ScheduledSmartScanOnScanFinished;
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // The feature check comes first; when the feature is absent, no setting or process
            // check runs.
            var schedulerAllowed = _productFeatureSet.Contains("SmartScanScheduler");
            if (schedulerAllowed != true)
            {
                _logger.Debug("Scheduled smart scan feature is disabled");
                return false;
            }

            // A missing setting reads as null, which passes the `== false` test below. Only an
            // explicit false from the user disables the scheduled scan.
            var schedulerEnabled = _globalSettings.Read<bool?>(SettingsSections.Scheduler, "SchedulerEnabled", null);
            if (schedulerEnabled == false)
            {
                _logger.Information("Scheduled smart scan is disabled by user");
                return false;
            }

            // A running main UI blocks the scheduled run.
            if (_runningApplicationDetector.IsApplicationRunning(ProductDefinitions.MainUiFileName))
            {
                _logger.Information("UI process running, not starting scheduled smart scan");
                return false;
            }

            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            _logger.Information("Starting scheduled smart scan...");

            var success = _scheduledSmartScan.StartHidden();
            if (!success)
            {
                _logger.Warning("Failed to start scheduled smart scan");
                return false;
            }

            // Cancelling before creating keeps at most one in-progress trigger outstanding. A
            // trigger left by an earlier run whose finish never arrived is withdrawn first.
            CancelInProgressNotificationTrigger();
            CreateInProgressNotificationTrigger();

            return true;
        }

        /// <summary>
        /// Every job is accepted, whatever the mode or arguments.
        /// </summary>
        public bool IsValidJob(ExecuteMode mode, string arguments) => true;

        private void CreateInProgressNotificationTrigger()
        {
            _logger.Debug("Showing smart scan in progress notification");
            // A new trigger object with the same key is created for each run and is kept so that
            // it can be cancelled later.
            _inProgressNotification = Trigger.Create("smartscan_in_progress");
            RaiseTriggerCreated(_inProgressNotification);
        }

        private void CancelInProgressNotificationTrigger()
        {
            // Does nothing when no trigger is showing, so calling it from both Execute and the
            // finish handler is harmless.
            if (_inProgressNotification == null)
                return;

            _logger.Debug("Hiding smart scan in progress notification");
            RaiseTriggerCancelled(_inProgressNotification);
            // Clearing the field prevents a second cancellation event for the same trigger.
            _inProgressNotification = null;
        }

        #region Event handler

        private void ScheduledSmartScanOnScanFinished(object sender, EventArgs e)
        {
            // The notification is withdrawn first, so it disappears even when no UI is running to
            // show the results.
            CancelInProgressNotificationTrigger();
            _logger.Information("Scheduled smart scan finished");

            // Results can only be shown through a running UI process; ShowResults activates its
            // main window.
            if (_runningApplicationDetector.IsApplicationRunning(ProductDefinitions.MainUiFileName))
            {
                _logger.Debug("Showing results");
                _scheduledSmartScan.ShowResults();
            }
            else
            {
                _logger.Warning("No UI process running, cannot show scheduled smart scan results");
            }
        }

        #endregion
    }
}
