/*
 * Starts a profiled antivirus scan for the single profile named in a scheduler job's argument
 * string, without tracking whether it is still running. Execute requires non-blank arguments,
 * parses them, and builds scan args from the parsed profile. It sets the silent and scheduled
 * flags from the mode. Success means the scanner returned a non-empty id. IsValidJob, on
 * protection SDK installations, checks that a scan with just that profile converts to valid
 * arguments.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using ExecuteMode = Dalrotia.Spotlight.Service.Core.Scheduler.ExecuteMode;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor))]
    public class AvSchedulerJobExecutor : ISchedulerExecutor
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<AvSchedulerJobExecutor>();
        private readonly IAntivirusScanner _antivirusScanner;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IScanArgsConverter _scanArgsConverter;

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.AvSchedulerJob];

        public AvSchedulerJobExecutor(IAntivirusScanner antivirusScanner, IEndpointProtectionInfo endpointProtectionInfo, 
            IScanArgsConverter scanArgsConverter)
        {
            _antivirusScanner = antivirusScanner;
            _endpointProtectionInfo = endpointProtectionInfo;
            _scanArgsConverter = scanArgsConverter;
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // Only blank arguments are refused; this executor keeps no in-progress state, so a new
            // scan is passed to the scanner even while another runs.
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

            try
            {
                var job = AvSchedulerScanJobArgument.FromArguments(arguments);
                // A null parse result skips the scan and falls through to return false without
                // logging.
                if (job != null)
                {
                    _logger.Verbose("Running profiled scan {Profile}", job.Profile);

                    // Silent mode gives RunScanSilent and IsScheduled both true; any other mode
                    // gives both false.
                    var args = new AntivirusScanArgs
                    {
                        ScanType = AvScanType.Profiled,
                        Profiles = new[] {job.Profile},
                        RunScanSilent = mode == ExecuteMode.Silent,
                        IsScheduled = mode == ExecuteMode.Silent
                    };
                    // The scan id is not kept; only whether a non-empty one came back decides the
                    // result.
                    return !string.IsNullOrEmpty(_antivirusScanner.StartScan(args));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unknown error executing scheduler job");
            }

            return false;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Without the SDK every job is accepted; with it, the profile must convert to valid
            // arguments.
            if (_endpointProtectionInfo.IsProtectionSdkInstalled && !IsEndpointProtectionSupportedScan(arguments))
            {
                _logger.Information("Scan not supported by EndpointProtection.");
                return false;
            }

            return true;
        }

        private bool IsEndpointProtectionSupportedScan(string arguments)
        {
            var job = AvSchedulerScanJobArgument.FromArguments(arguments);
            // Only Profiles is set and the rest keep their defaults, so validity here depends on
            // the profile alone.
            var scanArgs = new AntivirusScanArgs
            {
                Profiles = new[] {job.Profile},
            };
            return _scanArgsConverter.Convert(scanArgs).IsValid();
        }
    }
}
