/*
 * Runs one antivirus scan on the endpoint-protection scanner, from start until it leaves the
 * running state. The constructor copies the identity from the queued scan and routes the progress
 * listener into a replayable progress subject. It sends the finish listener's events to a status
 * switch, then starts the scan on a thread-pool thread. A failed start, a failed stop, or an
 * Aborted, Completed or Error finish event each get a successor state from the state factory and
 * swap it in for this instance through the scan queue's Replace. Dispose releases the scanner, the
 * listeners and the subscriptions, then waits for the start task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal sealed class RunningScan : IRunningScan
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<RunningScan>(Component.AntivirusPlugin);

        private readonly IScannerApi _scanner;
        private readonly IScanConfigurationStorage _configurationStorage;

        private readonly IStateFactory _stateFactory;

        private readonly IFileSystemBackendWithImpersonation _fileSystemBackendWithImpersonation;

        private readonly IInternalScanQueue _scanQueue;

        private readonly IScanArgsConverter _converter;

        /// <summary>
        /// Used by Stop so that only the first call asks the scanner to stop; later calls are only
        /// logged.
        /// </summary>
        private readonly RunOnceInterlock _stopOnce = new RunOnceInterlock();

        /// <summary>
        /// Seeded with the default value, so a subscriber gets that value before any progress
        /// arrives and the latest progress after that.
        /// </summary>
        private readonly BehaviorSubject<ScanProgressDto> _progressFeed =
            new BehaviorSubject<ScanProgressDto>(default(ScanProgressDto));

        /// <summary>
        /// Owns the scanner, the three listeners and the two feed subscriptions, so one Dispose
        /// tears all of them down.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        /// <summary>
        /// Kept so Dispose can block until the start attempt has returned.
        /// </summary>
        private readonly Task _startScanTask;

        public RunningScan(
            IQueuedScan from,
            IInternalScanQueue scanQueue,
            IScanArgsConverter converter,
            IScannerApi scanner,
            IScanConfigurationStorage configurationStorage,
            IProgressListener progress,
            IScannerRemediationListener remediation,
            IScanFinishListener finish,
            IStateFactory stateFactory,
            IFileSystemBackendWithImpersonation fileSystemBackendWithImpersonation,
            ITaskRunner taskRunner)
        {
            Id = from.Id;
            Args = from.Args;
            QueuedTimestamp = from.QueuedTimestamp;

            _scanner = scanner;
            _scanQueue = scanQueue;
            _converter = converter;
            _configurationStorage = configurationStorage;
            _stateFactory = stateFactory;
            _fileSystemBackendWithImpersonation = fileSystemBackendWithImpersonation;

            _disposables = new CompositeDisposable
            {
                scanner,
                progress,
                remediation,
                finish,
                progress.Feed.Subscribe(_progressFeed),
                finish.Feed.Subscribe(s =>
                {
                    // Aborted and Completed carry statistics and detections into the next state,
                    // while Error carries none. Any other status is only logged, and the scan
                    // stays in the running state.
                    switch (s.EndScanStatus)
                    {
                        case ScanStatus.Aborted:
                            Cancel(GetResult(s, remediation.Detections));
                            break;

                        case ScanStatus.Completed:
                            Finish(GetResult(s, remediation.Detections));
                            break;

                        case ScanStatus.Error:
                            Fail();
                            break;

                        default:
                            _logger.Warning("Unexpected scan end status : {Status}", s.EndScanStatus);
                            break;
                    }
                }),
            };
            // Started only after the subscriptions above exist, so events raised once the scan
            // begins reach the handlers.
            _startScanTask = taskRunner.RunOnThreadPoolThread(StartOrFail);
        }

        public string Id { get; }

        public AntivirusScanArgs Args { get; }

        public DateTime QueuedTimestamp { get; }

        /// <summary>
        /// A running scan has no finish time, so MinValue is returned.
        /// </summary>
        public DateTime FinishedTimestamp => DateTime.MinValue;

        public IObservable<ScanProgressDto> ProgressFeed => _progressFeed;

        public void Stop()
        {
            if (_stopOnce.DidNotRun)
            {
                _logger.Information("Requesting scan stop. Id: {Id}", Id);
                // On success nothing changes here, and the state moves only when the finish feed
                // reports an end status. If the stop request returns an error, the scan goes to
                // the failed state at once.
                _scanner.Stop().MatchError(error =>
                {
                    error.Log(_logger, "Endpoint Protection failed to stop scan.");
                    Fail();
                });
            }
            else
            {
                _logger.Information("Scan stop already requested");
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
            // Runs after the disposables are released and blocks the caller until StartOrFail has
            // returned.
            _startScanTask?.Wait();
        }

        private void StartOrFail()
        {
            var epScanArgs = _converter.Convert(Args);
            // Arguments that fail validation, or locations that fail the impersonated file-system
            // check, move the scan straight to failed without calling the scanner.
            if (!epScanArgs.IsValid() || !epScanArgs.VerifyLocations(_fileSystemBackendWithImpersonation))
            {
                _logger.Warning("No location or profile specified scan.");
                Fail();
                return;
            }

            var configuration = _configurationStorage.BuildConfiguration(epScanArgs);
            // Null profile or path lists become empty lists, so StartCustomized always receives
            // non-null collections.
            var profiles = epScanArgs.Profiles ?? new List<PredefinedScans>();
            var paths = epScanArgs.Paths ?? new List<string>();

            _logger.Debug(
                "Starting scan with configuration: {@Configuration} Profiles: {@Profiles} Paths: {@Paths}",
                configuration,
                profiles,
                paths);
            // A start error moves the scan to failed. Otherwise progress and the outcome arrive
            // later through the listener feeds.
            _scanner.StartCustomized(profiles, paths, configuration).MatchError(error =>
            {
                error.Log(_logger, "Endpoint Protection failed to start scan.");
                Fail();
            });
        }

        /// <summary>
        /// Finish, Cancel and Fail each ask the factory for the successor state, which also records
        /// telemetry. Each then has the queue replace this instance with it.
        /// </summary>
        private void Finish(ScanFinishedDto result)
        {
            var finished = _stateFactory.Finished(this, result);
            _scanQueue.Replace(this, finished);
        }

        private void Cancel(ScanFinishedDto result)
        {
            var canceled = _stateFactory.Canceled(this, result);
            _scanQueue.Replace(this, canceled);
        }

        private void Fail()
        {
            var failed = _stateFactory.Failed(this);
            _scanQueue.Replace(this, failed);
        }

        /// <summary>
        /// Repaired subtracts repaired engine files from successful remediations, so 5 successes
        /// with 2 engine files gives 3. Quarantined counts detections with status Quarantined. Each
        /// detection becomes an item marked Repaired unless its status is Failed, so quarantined
        /// items also count as repaired.
        /// </summary>
        private ScanFinishedDto GetResult(ScanStatistic scanStatistic, IReadOnlyCollection<Detection> detections) =>
            new ScanFinishedDto
            {
                Scanned = scanStatistic.ScannedFilesCount,
                Infected = scanStatistic.DetectedFilesCount,
                Repaired = scanStatistic.RemediationSuccessCount - scanStatistic.RepairedEngineFilesCount,
                IsRebootNeeded = scanStatistic.IsRebootNeeded,
                IsRescueMediumNeeded = scanStatistic.IsRescueMediumNeeded,
                Quarantined = detections.Count(d => d.RepairStatus == RepairStatus.Quarantined),
                Detections = detections.Select(d => new DetectionItem
                {
                    DetectionStatus = d.RepairStatus != RepairStatus.Failed ? DetectionStatus.Repaired : DetectionStatus.NotRepaired,
                    Malware = d.MalwareName,
                    Name = d.Path,
                }).ToList(),
            };
    }
}
