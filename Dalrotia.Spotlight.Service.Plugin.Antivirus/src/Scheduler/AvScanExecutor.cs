/*
 * Runs a scheduled antivirus scan from a serialized argument string and tracks whether the scan
 * started here is still running. Execute validates through CanExecute, parses the arguments into
 * scan args, and RunScan starts the scan and sets InProgress. A background task then waits on the
 * AutoResetEvent that the scanner's ScanFinished event signals, and clears InProgress when it is
 * released. IsValidJob is a separate check: on protection SDK installations it rejects argument
 * strings whose converted scan args are not valid. Dispose releases the wait handle.
 */
using System;
using System.Linq;
using System.Threading;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using ExecuteMode = Dalrotia.Spotlight.Service.Core.Scheduler.ExecuteMode;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor))]
    public class AvScanExecutor : ISchedulerExecutor, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AvScanExecutor>();
        private readonly IAntivirusScanner _antivirusScanner;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IScanArgsConverter _scanArgsConverter;
        /// <summary>
        /// Signalled by ScanFinished; RunScan resets it before each start so that a finish
        /// signalled earlier does not release the new waiter at once.
        /// </summary>
        private readonly AutoResetEvent _scanFinishedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Mode of the latest Execute call, read by RunScan to set the silent and scheduled flags.
        /// </summary>
        private ExecuteMode _executeMode;

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.AvScan];

        public AvScanExecutor(IAntivirusScanner antivirusScanner, IEndpointProtectionInfo endpointProtectionInfo,
            IScanArgsConverter scanArgsConverter)
        {
            _antivirusScanner = antivirusScanner;
            _endpointProtectionInfo = endpointProtectionInfo;
            _scanArgsConverter = scanArgsConverter;
            // The handler does not check which scan finished, so any ScanFinished from the scanner
            // signals the event.
            _antivirusScanner.ScanFinished += ScannerServiceOnScanFinished;
        }

        public bool InProgress { get; private set; }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // A running scan blocks a new one only when the protection SDK is not installed; with
            // the SDK installed, Execute proceeds even while InProgress is true.
            if (InProgress && !_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                _logger.Warning("A scan is still in progress");
                return false;
            }

            if (string.IsNullOrWhiteSpace(arguments))
            {
                _logger.Error("Wrong arguments");
                return false;
            }

            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            if (!CanExecute(mode, arguments))
            {
                return false;
            }

            _executeMode = mode;
            _logger.Verbose("Execution is in progress");

            try
            {
                // Parsing and conversion errors land in the catch below, so malformed arguments
                // make Execute return false.
                AvScheduledScanArgumentBase job = AvScheduledScanArgumentBase.FromArguments(arguments);
                var scanArgs = job.ToAntivirusScanArgs(Guid.Empty);
                var result = RunScan(scanArgs);
                if (result)
                {
                    // Reached only when the scanner returned a non-empty id for the scan.
                    _logger.Information("{Name} antivirus scan started. Profiles: {Profiles}. Locations: {Locations}",
                        scanArgs.Name, string.Join(", ", scanArgs.Profiles.Select(x => x.ToString())),
                        string.Join(", ", scanArgs.Locations.Select(x => x.ToString())));
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unknown error executing scan");
            }

            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Without the SDK every job counts as valid; with it, the parsed scan args must
            // convert to a valid form.
            if (_endpointProtectionInfo.IsProtectionSdkInstalled && !IsEndpointProtectionSupportedScan(arguments))
            {
                _logger.Information("Scan not supported by EndpointProtection.");
                return false;
            }

            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _scanFinishedEvent?.Dispose();
            }
        }

        private void ScannerServiceOnScanFinished(object sender, AntivirusScanFinishedEventArgs e)
        {
            _scanFinishedEvent.Set();
        }

        private bool RunScan(AntivirusScanArgs scanArgs)
        {
            // Silent mode marks the scan both silent and scheduled; any other mode clears both
            // flags.
            scanArgs.RunScanSilent = _executeMode == ExecuteMode.Silent;
            scanArgs.IsScheduled = _executeMode == ExecuteMode.Silent;
            _scanFinishedEvent.Reset();
            var uid = _antivirusScanner.StartScan(scanArgs);

            // A null or empty id from StartScan means no scan started, so InProgress stays false
            // and no waiter is created.
            InProgress = !string.IsNullOrEmpty(uid);

            if (!InProgress)
            {
                return false;
            }

            // The wait runs off the caller's thread so Execute returns as soon as the scan has
            // started; the task ends at the next ScanFinished signal.
            System.Threading.Tasks.Task.Run(() =>
            {
                _scanFinishedEvent.WaitOne();
                InProgress = false;
            });

            return true;
        }

        private bool IsEndpointProtectionSupportedScan(string arguments)
        {
            // Parses and converts exactly as Execute does, so the check sees the same scan args
            // apart from the mode flags that RunScan sets.
            AvScheduledScanArgumentBase job = AvScheduledScanArgumentBase.FromArguments(arguments);
            var scanArgs = job.ToAntivirusScanArgs(Guid.Empty);
            return _scanArgsConverter.Convert(scanArgs).IsValid();
        }
    }
}
