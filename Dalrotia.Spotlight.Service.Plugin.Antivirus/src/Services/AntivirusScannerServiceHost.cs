/*
 * Exposes antivirus scanning to a client process: starting, stopping and polling scans, and
 * relaying scan progress and completion. The scanner's ScanProgress and ScanFinished events pass
 * through OnScanProgress and OnScanFinished into this host's own events, which the constructor
 * hooks to SendEvent under their names. On a successful start the scheduler task's last-run time
 * is set. When a Full-profile scan finishes, the LastFullScan setting is written; both timestamps
 * use the clock's UTC time. Finishing a scan also sends a telemetry record of its results unless
 * the protection SDK is installed.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusScannerServiceHost))]
    public class AntivirusScannerServiceHost : HostBaseService, IAntivirusScannerServiceHost
    {
        private readonly IAntivirusScanner _antivirusScanner;
        private readonly ITelemetryServiceHost _telemetryService;
        private readonly IGlobalSettings _settings;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IClock _clock;
        private readonly ISchedulerServiceHost _schedulerService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusScannerServiceHost>(Component.SpotAgent);

        public AntivirusScannerServiceHost(IHostCommunicationService communicationService, 
            IAntivirusScanner antivirusScanner, 
            ITelemetryServiceHost telemetryService, 
            IGlobalSettings settings,
            IClock clock,
            ISchedulerServiceHost schedulerService,
            IEndpointProtectionInfo endpointProtectionInfo) : base(communicationService)
        {
            _antivirusScanner = antivirusScanner;
            _telemetryService = telemetryService;
            _settings = settings;
            _endpointProtectionInfo = endpointProtectionInfo;
            _clock = clock;
            _schedulerService = schedulerService;
            // The host's own events are hooked to SendEvent here, so raising them from the scanner
            // handlers below is what delivers them to the client.
            ScanProgressChanged += (sender, args) => SendEvent(nameof(ScanProgressChanged), args);
            ScanFinished += (sender, args) => SendEvent(nameof(ScanFinished), args);
            _antivirusScanner.ScanProgress += OnScanProgress;
            _antivirusScanner.ScanFinished += OnScanFinished;
        }

        protected override Type ClientServiceType => typeof(IAntivirusScannerServiceClient);

        public event EventHandler<AntivirusScanProgressEventArgs> ScanProgressChanged;
        public event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;

        public DefaultResponse StopScan(AntivirusScanArgs args)
        {
            var result = _antivirusScanner.StopScan(args);
            return new DefaultResponse() { Response = result ? EResponse.Ok : EResponse.Error };
        }

        public StartScanResponse StartScan(AntivirusScanArgs args)
        {
            // Rejects only a non-Standard scan with no profiles whose Locations is a non-null
            // empty array. A null Locations makes the ?. comparison false, so a custom scan with
            // Profiles and Locations both null still reaches the scanner, while Locations = new
            // string[0] returns InvalidInput.
            if (args.ScanType != AvScanType.Standard && !IsProfiledScan(args) && args.Locations?.Length == 0)
            {
                return new StartScanResponse() { Response = EResponse.InvalidInput };
            }

            var scanSessionId = _antivirusScanner.StartScan(args);

            // A null or empty session id counts as a failed start: the response is Error and the
            // scheduler task's last run is left unchanged.
            if (!string.IsNullOrEmpty(scanSessionId))
            {
                UpdateLastRunDate(args.SchedulerTaskId);
            }

            return new StartScanResponse()
            {
                ScanSessionId = scanSessionId,
                Response = string.IsNullOrEmpty(scanSessionId) ? EResponse.Error : EResponse.Ok
            };
        }

        public ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args)
        {
            // Passes straight through; the scanner builds the whole response.
            return _antivirusScanner.GetScanStatus(args);
        }

        private bool IsProfiledScan(AntivirusScanArgs args)
        {
            return args.Profiles != null && args.Profiles.Length > 0;
        }

        private void OnScanProgress(object sender, AntivirusScanProgressEventArgs e)
        {
            ScanProgressChanged?.Invoke(this, e);
        }

        private void OnScanFinished(object sender, AntivirusScanFinishedEventArgs e)
        {
            // The state sent to the client is built from e.State and then set to 100% progress
            // with no current file. The telemetry below reads its values from e.State itself.
            var state = new AntivirusScanState(e.State);

            // Only the Full profile counts as a full-system scan; the date is written before the
            // finish event is raised.
            if (IsFullSystemScan(e.State))
            {
                UpdateLastFullScanDate();
            }
            state.Progress = 100;
            state.LastScanned = string.Empty;

            ScanFinished?.Invoke(this, new AntivirusScanFinishedEventArgs { State = state });

            // telemetry only if actual endpoint protection is not present
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                // The detected malware names go in as a JSON array string, e.g. two detections
                // named A and B become ["A","B"].
                _telemetryService.AvScanIssuesFixed(new TelemetryAvScanIssuesFixedArgs() 
                {
                    ScanInfo = new AvScanInfo()
                    {
                        ScanProfile = e.State.Profile,
                        StartMode = e.State.IsScheduled ? JobStartMode.scheduled : JobStartMode.user,
                        ActionOnDetection = e.State.ActionOnDetection,
                        Status = e.State.Status,
                        Statistics = new AvScanStatistics()
                        {
                            MalwareFound = e.State.Detected,
                            FilesScanned = e.State.Scanned,
                            ThreatsFixed = e.State.Fixed,
                            ThreatsQuarantine = e.State.Quarantined,
                            RescueMediumNeeded = e.State.RescueMediumNeeded,
                            RestartRequired = e.State.RestartRequired,
                            ThreatNames = JsonConvert.SerializeObject(e.State.Detections.Select(x => x.Malware).ToArray())
                        }
                    }
                });
            }
        }

        private void UpdateLastFullScanDate()
        {
            // Stored as UTC under the key LastFullScan in the AntivirusScan section.
            _settings.Write(SettingsSections.AntivirusScan, "LastFullScan", _clock.UtcNow);
            _logger.Verbose("Updated LastFullScan time.");
        }

        private static bool IsFullSystemScan(AntivirusScanState state)
        {
            return state.Profile == AvScanProfile.Full;
        }

        private void UpdateLastRunDate(Guid taskId)
        {
            // Called with whatever SchedulerTaskId the start request carried, including for scans
            // that no scheduler task started.
            _schedulerService.SetTaskLastRun(new SchedulerSetTaskLastRunArgs()
            {
                TaskId = taskId,
                LastRun = _clock.UtcNow
            });
        }
    }
}
