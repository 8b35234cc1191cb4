/*
 * Launches a smart scan in a hidden UI and raises its own ScanFinished only after the scanner
 * service reports completion and the scan has been running for more than a minute. StartHidden
 * hooks the service's ScanStarted and ScanFinished before launching, and unhooks both if the
 * launch fails. The start handler records _scanStartDate, which the finish handler's background
 * wait reads through GetScanDuration. Each handler detaches itself after its first call, so every
 * run needs a fresh StartHidden.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIoc;
using DryIocAttributes;
using Serilog;
using Timer = Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
	[ExportEx(typeof(IScheduledSmartScan))]
	public class ScheduledSmartScan : IScheduledSmartScan
	{
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScheduledSmartScan>();
        private readonly IUiLauncher _uiLauncher;
        private readonly ISmartScannerServiceHost _smartScannerService;
        private readonly Common.Utils.Timer.IClock _clock;
        private readonly ITaskRunner _taskRunner;
        private readonly IConditionAwaiter _conditionAwaiter;
        /// <summary>
        /// Set by the start handler. If ScanFinished arrives without a ScanStarted, this stays
        /// default(DateTime), so the computed duration is huge and the wait condition holds at
        /// once.
        /// </summary>
        private DateTime _scanStartDate;
        private static readonly TimeSpan ScanMinDuration = TimeSpan.FromSeconds(60);

        public event EventHandler ScanFinished;

        public ScheduledSmartScan(IUiLauncher uiLauncher, ISmartScannerServiceHost smartScannerService, Common.Utils.Timer.IClock clock, ITaskRunner taskRunner, IConditionAwaiter conditionAwaiter)
	    {
	        _uiLauncher = uiLauncher;
	        _smartScannerService = smartScannerService;
	        _clock = clock;
	        _taskRunner = taskRunner;
	        _conditionAwaiter = conditionAwaiter;
	    }

        public bool StartHidden()
        {
            // Subscribing before launching catches events that the service raises as soon as the
            // UI begins scanning.
            _smartScannerService.ScanStarted += SmartScannerServiceOnScanStarted;
            _smartScannerService.ScanFinished += SmartScannerServiceOnScanFinished;

            var started = _uiLauncher.StartHiddenSmartScan();
            if (!started)
            {
                _logger.Error("Failed to start smart scan");
                // Unhooked on failure so that a later successful StartHidden does not end up with
                // two copies of each handler.
                _smartScannerService.ScanStarted -= SmartScannerServiceOnScanStarted;
                _smartScannerService.ScanFinished -= SmartScannerServiceOnScanFinished;
                return false;
            }

            _logger.Debug("Hidden UI with smart scan started");
            return true;
        }

        public void ShowResults()
        {
            _uiLauncher.ActivateMainUi();
        }

        private TimeSpan GetScanDuration()
        {
            return _clock.UtcNow - _scanStartDate;
        }

        private void SmartScannerServiceOnScanStarted(object sender, DefaultArgs eventArgs)
        {
            _logger.Debug("Smart scan started");
            // Detached after the first call, so a later start report from the service cannot move
            // the recorded start time.
            _smartScannerService.ScanStarted -= SmartScannerServiceOnScanStarted;
            _scanStartDate = _clock.UtcNow;
        }

        private void SmartScannerServiceOnScanFinished(object sender, SmartScannerScanFinishedArgs e)
        {
            _logger.Debug("Smart scan finished");
            _smartScannerService.ScanFinished -= SmartScannerServiceOnScanFinished;

            // The wait can last up to 120 seconds, so it runs on a pool thread instead of the
            // thread that raised the service event.
            _taskRunner.RunOnThreadPoolThread(() =>
            {
                _logger.Debug("Waiting for UI ready");
                // The condition is checked against a 120-second limit with a 1-second interval.
                // Example: if the service reports finishing 40 seconds after the start, the
                // condition turns true about 20 seconds later.
                _conditionAwaiter.Await(() => GetScanDuration() > ScanMinDuration, TimeSpan.FromSeconds(ScanMinDuration.TotalSeconds * 2), TimeSpan.FromSeconds(1));
                _logger.Debug("Smart scan in UI finished");
                ScanFinished?.Invoke(null, EventArgs.Empty);
            });
        }
    }
}
