/*
 * Decides whether the scheduled background scan may run and then starts it. CanExecute reads the
 * finish time that the result provider stored for the last background scan and compares it with
 * the injected clock. It refuses when that scan finished less than a day ago or when the main UI
 * process is running. Execute only asks the background scanner to start and returns at once.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(ISchedulerExecutor))]
    public sealed class BackgroundScanExecutor : ISchedulerExecutor
    {
        private readonly IClock _clock;
        private readonly IBackgroundScanner _backgroundScanner;
        private readonly IBackgroundScanResultProvider _storage;
        private readonly IRunningApplicationDetector _runningApplicationDetector;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BackgroundScanExecutor>(Component.Scanner);

        public BackgroundScanExecutor(
            IClock clock,
            IBackgroundScanner backgroundScanner,
            IBackgroundScanResultProvider storage,
            IRunningApplicationDetector runningApplicationDetector)
        {
            _clock = clock;
            _backgroundScanner = backgroundScanner;
            _storage = storage;
            _runningApplicationDetector = runningApplicationDetector;
        }

        /// <summary>
        /// The id is looked up in the Definitions.Executors table under the BackgroundScan key.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.BackgroundScan];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // With no stored timestamp the elapsed time is measured from DateTime.MinValue, which
            // is far more than a day, so a first scan passes this check.
            if (TimeSinceLastBackgroundScanIsFinished < TimeSpan.FromDays(1))
            {
                _logger.Debug("Cannot execute Background scan. The scan was running recently.");
                return false;
            }

            if (_runningApplicationDetector.IsApplicationRunning(ProductDefinitions.MainUiFileName))
            {
                _logger.Debug("UI process running, do not start scan.");
                return false;
            }

            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            _logger.Debug("Starting background scan...");
            _backgroundScanner.StartScan();

            // True only means the scan was started; its outcome arrives later through the
            // scanner's own events.
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Every job is accepted, whatever the mode and arguments.
            return true;
        }

        /// <summary>
        /// A stored time later than the clock's UtcNow gives a negative span, which also counts as
        /// less than a day.
        /// </summary>
        private TimeSpan TimeSinceLastBackgroundScanIsFinished =>
            _clock.UtcNow - _storage.GetTimestampUtc().ValueOr(DateTime.MinValue);
    }
}
