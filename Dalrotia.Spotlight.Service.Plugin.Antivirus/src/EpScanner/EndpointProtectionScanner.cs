/*
 * Adapts two scan queues, one for smart scans and one for on-demand scans, to the scanner's events
 * and status calls. Each queue's Changed notification looks up the tracked session again by id and
 * assigns it through a property setter into UpdateScanSession, which acts only when the session
 * object differs from the previous one. A running session has its progress feed piped into a
 * BehaviorSubject. A finished, canceled or failed session raises ScanFinished with the matching
 * status. Smart-scan progress is pushed out live as ScanProgress events, while on-demand progress
 * is only stored and later read by GetScanStatus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Serilog;
using IDisposable = System.IDisposable;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal class EndpointProtectionScanner : IAntivirusScanner
    {
        public event EventHandler<AntivirusScanProgressEventArgs> ScanProgress;
        public event EventHandler<AntivirusScanFinishedEventArgs> ScanFinished;

        private readonly ILogger _logger = LoggerFactory.GetLogger<EndpointProtectionScanner>(Component.PluginAntivirus);

        private readonly IScanQueue _smartScansQueue;
        private readonly IScanQueue _onDemandScansQueue;
        /// <summary>
        /// Latest progress values from the running session's feed. The starting value null means
        /// nothing has been reported yet, and both readers check for it. Nothing here resets the
        /// subjects, so a value remains until the next running feed replaces it.
        /// </summary>
        private readonly BehaviorSubject<ScanProgressDto> _lastKnownOnDemandScanProgress = new BehaviorSubject<ScanProgressDto>(null);
        private readonly BehaviorSubject<ScanProgressDto> _lastKnownSmartScanProgress = new BehaviorSubject<ScanProgressDto>(null);

        private IScanSessionState CurrentSmartScan
        {
            get => _currentSmartScan;
            // Assigning goes through UpdateScanSession, so setting a session also swaps the
            // progress subscription or raises the finish event.
            set => UpdateScanSession(ref _currentSmartScan, value, ref _smartScanProgressSubscription, _lastKnownSmartScanProgress);
        }

        private IScanSessionState CurrentOnDemandScan
        {
            get => _currentOnDemandScan;
            set => UpdateScanSession(ref _currentOnDemandScan, value, ref _onDemandScanProgressSubscription, _lastKnownOnDemandScanProgress);
        }

        private IScanSessionState _currentSmartScan;
        private IScanSessionState _currentOnDemandScan;
        private IDisposable _smartScanProgressSubscription;
        private IDisposable _onDemandScanProgressSubscription;

        public EndpointProtectionScanner(IScanQueue smartScanQueue, IScanQueue onDemandScansQueue)
        {
            _smartScansQueue = smartScanQueue;
            _onDemandScansQueue = onDemandScansQueue;
            // On every queue change the tracked session is fetched again by its id, so a
            // transition such as queued to running to finished reaches the setter as a different
            // state object.
            _smartScansQueue.Changed.Subscribe(x => CurrentSmartScan = _smartScansQueue.GetScanSessionById(CurrentSmartScan?.Id));
            _onDemandScansQueue.Changed.Subscribe(x => CurrentOnDemandScan = _onDemandScansQueue.GetScanSessionById(CurrentOnDemandScan?.Id));
            // Only smart-scan progress is subscribed; on-demand progress is pulled on request in
            // GetScanStatus.
            _lastKnownSmartScanProgress.Subscribe(OnSmartScanProgressChanged);
        }

        public string StartScan(AntivirusScanArgs args)
        {
            IScanSessionState scanSession;
            string scanId;
            // Every scan type other than SmartScan goes to the on-demand queue.
            if (args.ScanType == AvScanType.SmartScan)
            {
                scanId = _smartScansQueue.QueueScan(args);
                scanSession = _smartScansQueue.GetScanSessionById(scanId);
                // Replaces any session of this type that was tracked before. The old progress
                // subscription is disposed only when the new session is already running.
                CurrentSmartScan = scanSession;
            }
            else
            {
                scanId = _onDemandScansQueue.QueueScan(args);
                scanSession = _onDemandScansQueue.GetScanSessionById(scanId);
                CurrentOnDemandScan = scanSession;
            }

            _logger.Debug("Queued scan session id : {Id}.", scanId);
            return scanId;
        }

        public bool StopScan(AntivirusScanArgs args)
        {
            if (args.ScanType == AvScanType.SmartScan)
            {
                // Only a session in the running state is stopped; queued or finished sessions are
                // left as they are, and true is returned either way.
                if (CurrentSmartScan is IRunningScan runningScan)
                    runningScan.Stop();
            }
            else
            {
                if (CurrentOnDemandScan is IRunningScan runningScan)
                    runningScan.Stop();
            }

            return true;
        }

        public ScanStatusResponse GetScanStatus(AntivirusScanStatusArgs args)
        {
            if (args.ScanType == AvScanType.SmartScan)
            {
                // Status is answered only for on-demand scans; smart-scan progress reaches callers
                // through the ScanProgress event instead.
                throw new NotSupportedException("Providing status for smart scan not supported.");
            }

            // State starts as an empty AntivirusScanState, so every branch except running returns
            // it unfilled. ScanName is null when no session is tracked.
            var response = new ScanStatusResponse() { State = new AntivirusScanState(), ScanName = CurrentOnDemandScan?.Args.Name };

            switch (CurrentOnDemandScan)
            {
                case IQueuedScan _:
                    response.RunStatus = ScanRunStatus.NotRunning;
                    break;
                case IRunningScan runningScan:
                    response.RunStatus = ScanRunStatus.Running;
                    // Reads the subject's current value instead of subscribing; it is null until
                    // the running feed has produced something.
                    var lastKnownProgress = _lastKnownOnDemandScanProgress.Value;
                    if (lastKnownProgress != null)
                        response.State = GetScanStateFromScanProgress(lastKnownProgress, runningScan.Args);
                    break;
                case IFinishedScan _:
                    response.RunStatus = ScanRunStatus.Finished;
                    break;
                case ICanceledScan _:
                    response.RunStatus = ScanRunStatus.Canceled;
                    break;
                case IFailedScan _:
                    response.RunStatus = ScanRunStatus.Failed;
                    break;
                // A null tracked session, or any state type not listed, is reported as Failed.
                default:
                    response.RunStatus = ScanRunStatus.Failed;
                    break;
            }

            return response;
        }

        [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
        private void UpdateScanSession(ref IScanSessionState current, IScanSessionState actual, ref IDisposable scanProgressSubscription,
            BehaviorSubject<ScanProgressDto> lastKnownProgress)
        {
            // Exchange hands back the previous session, and the comparison is by reference. A
            // queue change that returns the same object therefore does nothing, which keeps
            // terminal events from repeating.
            var oldSession = Interlocked.Exchange(ref current, actual);
            if (oldSession != actual)
            {
                switch (actual)
                {
                    case IRunningScan runningScan:
                        // Drops the previous running session's feed before subscribing, so only
                        // one feed writes into the subject.
                        scanProgressSubscription?.Dispose();
                        // Only progress values are forwarded into the subject. Completion or error
                        // of the feed leaves the subject usable for later scans.
                        scanProgressSubscription = runningScan.ProgressFeed.Subscribe(lastKnownProgress.OnNext,
                            ex => _logger.Warning(ex, "Scan progress feed failed."));
                        break;
                    case IFinishedScan finishedScan:
                        OnScanFinished(finishedScan.Result, finishedScan.Args);
                        break;
                    case ICanceledScan canceledScan:
                        OnScanCanceled(canceledScan.Result, canceledScan.Args);
                        break;
                    case IFailedScan failedScan:
                        // A failed session supplies no result here, so an empty one is reported:
                        // zero counts and an empty detection list.
                        var dummyResult = new ScanFinishedDto { Detections = new List<DetectionItem>(0) };
                        OnScanFailed(dummyResult, failedScan.Args);
                        break;
                }
            }
        }

        private void OnSmartScanProgressChanged(ScanProgressDto e)
        {
            // Skips the subject's initial null and any value that arrives while no smart scan is
            // tracked.
            if (CurrentSmartScan == null || e == null)
                return;

            ScanProgress?.Invoke(this, new AntivirusScanProgressEventArgs { State = GetScanStateFromScanProgress(e, CurrentSmartScan.Args) });
        }

        private void OnScanFinished(ScanFinishedDto e, AntivirusScanArgs args)
        {
            TriggerScanFinished(e, args, AvScanStatus.Finished);
        }

        private void OnScanCanceled(ScanFinishedDto e, AntivirusScanArgs args)
        {
            TriggerScanFinished(e, args, AvScanStatus.Stopped);
        }

        private void OnScanFailed(ScanFinishedDto e, AntivirusScanArgs args)
        {
            TriggerScanFinished(e, args, AvScanStatus.Error);
        }

        private void TriggerScanFinished(ScanFinishedDto e, AntivirusScanArgs args, AvScanStatus status)
        {
            ScanFinished?.Invoke(this, new AntivirusScanFinishedEventArgs { State = GetScanStateFromFinishedProgress(e, args, status), SchedulerTaskId = args.SchedulerTaskId});
        }

        private AntivirusScanState GetScanStateFromScanProgress(ScanProgressDto scanProgress, AntivirusScanArgs args)
        {
            // Scanned is infected plus clean: 3 infected and 97 clean give 100. Progress goes from
            // a fraction to a percentage: 0.42 becomes 42.
            var scanned = scanProgress.Infected + scanProgress.Clean;
            var progress = scanProgress.Progress * 100.0f;

            return new AntivirusScanState
            {
                ScanType = args.ScanType,
                Progress = progress,
                Detected = (int)scanProgress.Infected,
                Scanned = (int)scanned,
                LastScanned = scanProgress.CurrentFileName,
            };
        }

        private AntivirusScanState GetScanStateFromFinishedProgress(ScanFinishedDto scanResult, AntivirusScanArgs args, AvScanStatus status)
        {
            // Null locations are treated as none, which lets the profile fall back to the listed
            // profiles.
            var locations = args.Locations ?? Array.Empty<string>();
            // Progress is fixed at 100 for finished, stopped and error results alike.
            return new AntivirusScanState
            {
                ScanType = args.ScanType,
                Progress = 100.0,
                Detected = (int)scanResult.Infected,
                Scanned = (int)scanResult.Scanned,
                Fixed = (int)scanResult.Repaired,
                NotFixed = (int)(scanResult.Infected - scanResult.Repaired),
                RestartRequired = scanResult.IsRebootNeeded,
                RescueMediumNeeded = scanResult.IsRescueMediumNeeded,
                Detections = scanResult.Detections,
                IsScheduled = args.IsScheduled,
                ActionOnDetection = args.ActionOnDetection,
                Status = status,
                Profile = locations.Any() ? AvScanProfile.Custom : (args.Profiles?.FirstOrDefault() ?? AvScanProfile.Undefined),
                Quarantined = scanResult.Quarantined
            };
        }

        /// <summary>
        /// Disposes the progress subscriptions first, then both queues.
        /// </summary>
        public void Dispose()
        {
            _smartScanProgressSubscription?.Dispose();
            _onDemandScanProgressSubscription?.Dispose();
            _smartScansQueue.Dispose();
            _onDemandScansQueue.Dispose();
        }
    }
}
