/*
 * Creates the scan-session states (queued, running, finished, canceled and failed) and sends
 * telemetry when a scan ends. It holds the dependencies those states need and passes itself and
 * the scan queue into them, so a state can ask for its successor. AttachToQueue has to be called
 * before states are created, or they receive a null queue. Running builds one scanner API per scan
 * and builds the progress, remediation and finish listeners from that same instance. Finished,
 * both Canceled overloads and Failed each send one telemetry event with the matching status, with
 * statistics added only when a result exists.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using DryIocAttributes;
using Newtonsoft.Json;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    /// <summary>
    /// Transient reuse gives each resolution its own instance, and so its own queue attachment.
    /// </summary>
    [ExportEx(typeof(IStateFactory), IfAlreadyExported.AppendNotKeyed)]
    [TransientReuse]
    internal class StateFactory : IStateFactory
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<StateFactory>(Component.AntivirusPlugin);

        private readonly IClock _clock;

        private readonly IScanArgsConverter _converter;
        private readonly IScanConfigurationStorage _configurationStorage;
        private readonly IEpSdkScannerApiFactory _epSdkScannerApiFactory;
        private readonly IFactory<IScannerApi, IProgressListener> _progressListenerFactory;
        private readonly IFactory<IScannerApi, IScannerRemediationListener> _remediationListenerFactory;
        private readonly IFactory<IScannerApi, IScanFinishListener> _scanFinishListener;

        private readonly IFileSystemBackendWithImpersonation _fileSystemBackendWithImpersonation;

        private readonly ITelemetryServiceHost _telemetryService;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Not readonly because AttachToQueue sets it after construction, and it stays null until
        /// then.
        /// </summary>
        private IInternalScanQueue _scanQueue;

        public StateFactory(
            IClock clock,
            IScanArgsConverter converter,
            IScanConfigurationStorage configurationStorage,
            IEpSdkScannerApiFactory epSdkScannerApiFactory,
            IFactory<IScannerApi, IProgressListener> progressListenerFactory,
            IFactory<IScannerApi, IScannerRemediationListener> remediationListenerFactory,
            IFactory<IScannerApi, IScanFinishListener> scanFinishListener,
            IFileSystemBackendWithImpersonation fileSystemBackendWithImpersonation,
            ITelemetryServiceHost telemetryService,
            ITaskRunner taskRunner)
        {
            _clock = clock;
            _converter = converter;
            _configurationStorage = configurationStorage;
            _epSdkScannerApiFactory = epSdkScannerApiFactory;
            _progressListenerFactory = progressListenerFactory;
            _remediationListenerFactory = remediationListenerFactory;
            _scanFinishListener = scanFinishListener;
            _fileSystemBackendWithImpersonation = fileSystemBackendWithImpersonation;
            _telemetryService = telemetryService;
            _taskRunner = taskRunner;
        }

        public void AttachToQueue(IInternalScanQueue scanQueue)
        {
            _scanQueue = scanQueue;
        }

        public IQueuedScan Queued(AntivirusScanArgs args)
        {
            // A new scan gets a fresh GUID id, while a requeued failed or canceled scan keeps its
            // original id.
            var id = Guid.NewGuid().ToString();
            _logger.Information("Creating QUEUED scan session state. Id: {Id}", id);
            return new QueuedScan(_scanQueue, this, id, args, _clock.UtcNow);
        }

        public IQueuedScan Queued(IFailedScan failedScan)
        {
            // Keeps the id and arguments of the failed scan, and the queued timestamp is taken
            // again from the clock.
            return new QueuedScan(_scanQueue, this, failedScan.Id, failedScan.Args, _clock.UtcNow);
        }

        public IQueuedScan Queued(ICanceledScan canceledScan)
        {
            return new QueuedScan(_scanQueue, this, canceledScan.Id, canceledScan.Args, _clock.UtcNow);
        }

        public IRunningScan Running(IQueuedScan queuedScan)
        {
            _logger.Information("Creating RUNNING scan session state. Id: {Id}", queuedScan.Id);
            // One scanner API per running scan, shared by the three listeners. RunningScan
            // disposes the scanner and all the listeners.
            var scannerApi = _epSdkScannerApiFactory.Create();
            return new RunningScan(
                queuedScan,
                _scanQueue,
                _converter,
                scannerApi,
                _configurationStorage,
                _progressListenerFactory.Create(scannerApi),
                _remediationListenerFactory.Create(scannerApi),
                _scanFinishListener.Create(scannerApi),
                this,
                _fileSystemBackendWithImpersonation,
                _taskRunner);
        }

        public IFinishedScan Finished(IRunningScan runningScan, ScanFinishedDto result)
        {
            _logger.Information("Creating FINISHED scan session state. Id: {Id}", runningScan.Id);
            // Telemetry is sent before the finished state is built, with status Finished.
            TrackScanFinished(runningScan.Args, result, AvScanStatus.Finished);
            return new FinishedScan(runningScan, result, _clock);
        }

        public ICanceledScan Canceled(IRunningScan runningScan, ScanFinishedDto result)
        {
            _logger.Information("Creating CANCELED scan session state. Id: {Id}", runningScan.Id);
            TrackScanFinished(runningScan.Args, result, AvScanStatus.Stopped);
            return new CanceledScan(runningScan, this, _scanQueue, result, _clock);
        }

        /// <summary>
        /// Covers a scan canceled while still queued. No state is returned, and only telemetry with
        /// status Stopped and no statistics is sent.
        /// </summary>
        public void Canceled(IQueuedScan queuedScan)
        {
            _logger.Information("Received CANCELED scan session state. Id: {Id}", queuedScan.Id);
            TrackScanFinished(queuedScan.Args, null, AvScanStatus.Stopped);
        }

        public IFailedScan Failed(IRunningScan runningScan)
        {
            _logger.Information("Creating FAILED scan session state. Id: {Id}", runningScan.Id);
            TrackScanFinished(runningScan.Args, null, AvScanStatus.Error);
            // Failure telemetry has no statistics because a failed run has no result.
            return new FailedScan(runningScan, this, _scanQueue, _clock);
        }
        
        /// <summary>
        /// ScanProfile takes only the first requested profile, or the default value when the list
        /// is empty. StartMode is scheduled or user depending on IsScheduled.
        /// </summary>
        private void TrackScanFinished(AntivirusScanArgs scanArgs, ScanFinishedDto? scanFinishedDto, AvScanStatus avScanStatus)
        {
            var args = new TelemetryAvScanIssuesFixedArgs
            {
                ScanInfo = new AvScanInfo
                {
                    ScanProfile = scanArgs.Profiles.FirstOrDefault(),
                    StartMode = scanArgs.IsScheduled
                        ? JobStartMode.scheduled
                        : JobStartMode.user,
                    ActionOnDetection = scanArgs.ActionOnDetection,
                    Status = avScanStatus,
                },
            };

            if (scanFinishedDto != null)
            {
                // Infected, Scanned and Repaired are cast to int for the telemetry model.
                // ThreatNames holds the malware names as a JSON string array, so two detections
                // named A and B give ["A","B"].
                args.ScanInfo.Statistics = new AvScanStatistics
                {
                    MalwareFound = (int)scanFinishedDto.Value.Infected,
                    FilesScanned = (int)scanFinishedDto.Value.Scanned,
                    ThreatsFixed = (int)scanFinishedDto.Value.Repaired,
                    ThreatsQuarantine = scanFinishedDto.Value.Quarantined,
                    RescueMediumNeeded = scanFinishedDto.Value.IsRescueMediumNeeded,
                    RestartRequired = scanFinishedDto.Value.IsRebootNeeded,
                    ThreatNames = JsonConvert.SerializeObject(
                        scanFinishedDto.Value.Detections.Select(x => x.Malware).ToArray()),
                };
            }

            _telemetryService.AvScanIssuesFixed(args);         
        }
    }
}
