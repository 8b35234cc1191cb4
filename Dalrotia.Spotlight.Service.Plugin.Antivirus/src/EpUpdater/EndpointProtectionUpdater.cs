/*
 * Adapts the endpoint protection SDK updater to IAntivirusUpdater. It starts updates and turns the
 * SDK's status, finish and reboot events into IsUpdating, UpdateProgress, LastUpdateResult and a
 * StatusChanged event, and it reports update telemetry. StartUpdate snapshots the installed
 * versions and starts a watchdog that checks the SDK after five minutes without status changes. A
 * RestartRequired finish instead starts a two-second poll until the SDK reports no update running.
 * Both timers live in _updateSession, which SignalUpdateFinished clears so they end with the
 * update. Telemetry compares the versions taken at start with those read at finish.
 */
using System;
using System.Reactive.Concurrency;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using System.Reactive.Disposables;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using UpdateResult = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater.UpdateResult;
using EpUpdateResult = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Update.UpdateResult;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpUpdater
{
    /// <inheritdoc />
    internal sealed class EndpointProtectionUpdater : IAntivirusUpdater, IDisposable
    {
        private readonly ILogger logger = LoggerFactory.GetLogger<EndpointProtectionUpdater>(Component.Antivirus);

        private readonly IUpdaterApi _updaterApi;
        private readonly ITelemetryServiceHost _telemetry;
        private readonly IGlobalSettings _globalSettings;
        /// <summary>
        /// Drives both the two-second restart poll and the five-minute watchdog interval.
        /// </summary>
        private readonly IScheduler _rxScheduler;
        private readonly IProductInformationApi _productInformation;

        /// <summary>
        /// Represents subscriptions per update.
        /// </summary>
        private readonly CompositeDisposable _updateSession = new CompositeDisposable();

        /// <summary>
        /// Cached so a failed SDK query still returns the last known timestamp instead of None.
        /// </summary>
        private Maybe<DateTime> _lastSuccessfulUpdate = Maybe.None;
        /// <summary>
        /// Version snapshot taken in StartUpdate and compared in SendTelemetry; it is null until
        /// StartUpdate has run once.
        /// </summary>
        private AvProductInformation _previousProductInformation;

        /// <inheritdoc />
        public Maybe<int> UpdateProgress { get; private set; } = Maybe.None;

        public EndpointProtectionUpdater(IUpdaterApi updaterApi,
            IProductInformationApi productInformationApi,
            ITelemetryServiceHost telemetry,
            IGlobalSettings globalSettings,
            IScheduler rxScheduler)
        {
            _telemetry = telemetry;
            _globalSettings = globalSettings;
            _rxScheduler = rxScheduler;
            _updaterApi = updaterApi;
            _productInformation = productInformationApi;

            // Handlers are attached at construction, so SDK events update this object's state even
            // for updates not started through StartUpdate.
            _updaterApi.StatusChanged += OnUpdateStatusChanged;
            _updaterApi.UpdateFinished += OnUpdateFinished;
            _updaterApi.RebootNeeded += OnRebootNeeded;
        }

        public event EventHandler StatusChanged;

        /// <inheritdoc />
        public bool IsUpdating { get; private set; }

        /// <inheritdoc />
        public Maybe<DateTime> GetLastSuccessfulUpdateTimestamp()
        {
            // On success the cache is refreshed; on error only a log entry is written and the
            // previous cached value is used.
            _updaterApi.LastSuccessfulUpdate()
                .Match(
                    date => { _lastSuccessfulUpdate = date; },
                    error =>
                    {
                        error.Log(logger, "Failed to get last Endpoint Protection SDK update info.");
                    });

            // Timestamps at or before the Unix epoch are treated as "never updated", so an epoch
            // value yields None.
            return _lastSuccessfulUpdate.Where(timestamp => timestamp > DateUtils.UnixEpochDateTimeUtc);
        }

        /// <inheritdoc />
        public bool StartUpdate(bool forceUpdate = false)
        {
            // Snapshot before starting so SendTelemetry can tell whether the engine or SDK version
            // changed.
            _previousProductInformation = GetEppVersions();
            // True means the update started; false leaves state untouched apart from a verbose
            // log; an SDK error is logged and also reported as false.
            return _updaterApi.StartUpdate(string.Empty, forceUpdate)
                .Match(isSuccessful =>
                       {
                           if (isSuccessful)
                           {
                                logger.Information("Started update. ForceUpdate: {ForceUpdate}", forceUpdate);
                               // The watchdog is started first; SignalProgress then raises
                               // StatusChanged, which the watchdog observes and which restarts its
                               // five-minute window.
                               BreakIfUpdateStuck();
                               SignalProgress(0);
                           }
                           else
                           {
                               logger.Verbose("Update couldn't be started. ForceUpdate: {ForceUpdate}", forceUpdate);
                           }

                           return isSuccessful;
                       }, error =>
                       {
                           error.Log(logger, "Failed to start Endpoint Protection SDK update.");
                           return false;
                       });
        }

        /// <inheritdoc />
        public void FixUpdateErrors()
        {
            // Makes no SDK call: it marks the last result as Success, stops any pending timers and
            // raises StatusChanged.
            SignalUpdateFinished(UpdateResult.Success);
        }

        /// <inheritdoc />
        public UpdateResult LastUpdateResult { get; private set; }

        private void OnUpdateStatusChanged(object sender, Maybe<UpdateStatus> args)
        {
            args.Match(
                status =>
                {
                    logger.Verbose("Update status changed: {CurrentStep}/{TotalSteps}", status.CurrentStep, status.TotalSteps);

                    // actual progress is shown with currentStep - 1 because currentStep indicates next step which is incomplete
                    var steps = status.CurrentStep > 0 ? status.CurrentStep - 1 : 0;

                    // we don't even want to start dividing by zero, so pretend there is always at least one step.
                    var stepCount = status.TotalSteps != 0 ? status.TotalSteps : 1;

                    // Integer percentage. For example, CurrentStep 3 of TotalSteps 4 gives
                    // (3-1)*100/4 = 50, and CurrentStep 2 of 3 gives 100/3 = 33 after truncation.
                    SignalProgress(steps * 100 / stepCount);
                },
                () =>
                {
                    logger.Verbose("Update status changed: unknown");
                    // An unknown status still marks the updater as updating, at 0 percent.
                    SignalProgress(0);
                });
        }

        private void OnUpdateFinished(object sender, EpUpdateResult result)
        {
            logger.Information("Update finished: {Result}", result);
            switch (result)
            {
                case EpUpdateResult.Success:
                    SignalUpdateFinished(UpdateResult.Success);
                    // Telemetry runs after the state change, so listeners see the finished state
                    // before versions are reread.
                    SendTelemetry(result);
                    break;

                case EpUpdateResult.RestartRequired:
                    // this progress value is not overlapping with Signal new Progress 0.
                    // we are introducing a static value when the progress is completed and the software is waiting for the endpoint protection service to restart itself after the update.
                    SignalProgress(99);
                    // The update is not finished here: IsUpdating stays true at 99 percent until
                    // the poll sees that the SDK update process is no longer running.
                    WaitTillEppReconnects();
                    break;

                case EpUpdateResult.InterruptedByNetwork:
                    logger.Warning("Update failed during download.");
                    SignalUpdateFinished(UpdateResult.DownloadFailed);
                    SendTelemetry(result);
                    break;

                // Any other SDK result value is reported to callers as Failed.
                default:
                    logger.Warning("Update failed with result : {Result}", result);
                    SignalUpdateFinished(UpdateResult.Failed);
                    SendTelemetry(result);
                    break;
            }
        }

        private void OnRebootNeeded(object sender, EventArgs e)
        {
            logger.Verbose("Reboot required");
            SignalUpdateFinished(UpdateResult.RestartRequired);
            // Callers see RestartRequired, while the telemetry result id sent is Success.
            SendTelemetry(EpUpdateResult.Success);
        }

        private void SignalProgress(int progress)
        {
            // Every progress report sets IsUpdating, including reports arriving without a prior
            // StartUpdate on this instance.
            IsUpdating = true;
            UpdateProgress = progress;
            logger.Verbose("Update in progress: {Progress}", progress);
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SignalUpdateFinished(UpdateResult result)
        {
            // Clear disposes and removes the watchdog and poll subscriptions but keeps the
            // composite usable for the next update.
            _updateSession.Clear();

            IsUpdating = false;
            UpdateProgress = Maybe.None;
            LastUpdateResult = result;
            logger.Verbose("Update LastUpdateResult changed: {UpdateResult}", result);
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Waits for endpoint protection service to restart after the update.
        /// Signals a successful update and logs the restart result to telemetry once the update is no longer running.
        /// </summary>
        private void WaitTillEppReconnects()
        {
            // Each tick queries the SDK; query errors are ignored by MatchSuccess, so polling
            // continues. When the update has stopped, SignalUpdateFinished clears _updateSession,
            // which disposes this subscription.
            var sessionSubscription = Observable
                .Interval(TimeSpan.FromSeconds(2), _rxScheduler)
                .Subscribe(unit =>
                    _updaterApi.IsUpdateRunning()
                        .MatchSuccess(isRunning =>
                        {
                            if (!isRunning)
                            {
                                SignalUpdateFinished(UpdateResult.Success);
                                SendTelemetry(EpUpdateResult.RestartRequired);
                            }
                        })
                );

            _updateSession.Add(sessionSubscription);
        }

        /// <summary>
        /// Assuming that no events should be fired for 5 minutes after update started, checks that the update process is actually running.
        /// If update process is not found updater status is changed to Idle.
        /// The procedure restarts whenever a status change is received.
        /// </summary>
        private void BreakIfUpdateStuck()
        {
            // StartWith(null) arms the first timer immediately. Each later StatusChanged,
            // including those this class raises, maps to a fresh five-minute interval, and Switch
            // drops the old one. The check therefore fires only after five quiet minutes, then
            // every five minutes while it stays quiet.
            var sessionSubscription = Observable
                .FromEventPattern<EventHandler, EventArgs>(
                    h => StatusChanged += h,
                    h => StatusChanged -= h)
                .StartWith((System.Reactive.EventPattern<EventArgs>)null)
                .Select(x => Observable.Interval(TimeSpan.FromMinutes(5), _rxScheduler))
                .Switch()
                .Subscribe(x => _updaterApi.IsUpdateRunning()
                    .MatchSuccess(isRunning =>
                    {
                        if (!isRunning)
                        {
                            // Update hanged. We need to check what was actually installed.
                            SignalUpdateFinished(UpdateResult.Success);
                            // The hang flag forces telemetry to be sent even when versions look
                            // unchanged.
                            SendTelemetry(EpUpdateResult.Success, true);
                        }
                    })
                );

            _updateSession.Add(sessionSubscription);
        }

        private void SendTelemetry(EpUpdateResult result, bool updateHanged = false)
        {
            var previousProductInformation = _previousProductInformation;
            var productInformation = GetEppVersions();

            if (result == EpUpdateResult.Success || result == EpUpdateResult.RestartRequired)
            {
                // Versions are persisted to global settings only for Success or RestartRequired
                // results.
                productInformation.SaveIn(_globalSettings);
            }

            // we're going to report even an error result in order to debug what's going on with AV code paths in customer environments.
            var updated = (result != EpUpdateResult.Success)
                          || updateHanged
                          || productInformation?.EngineVersion != previousProductInformation?.EngineVersion
                          || productInformation?.SdkVersion != previousProductInformation?.SdkVersion;
            // Telemetry is skipped only for a plain Success with no hang and unchanged engine and
            // SDK versions. A VDF-only change is not counted, and every non-Success result is
            // always sent.
            if (!updated)
            {
                return;
            }

            // NOTE we are sending data regardless of the AvAllowTelemetry setting because the installation and update process is independent from the plugin settings and without this telemetry
            // we totally miss the visibility of possible issues with updating itself.
            var args = new TelemetryAvUpdateFinishedArgs
            {
                UpdateResultId = (int)result,
                UpdateHangDetected = updateHanged,
            };

            // Previous-version fields stay unset when no StartUpdate snapshot exists, for example
            // when an SDK event arrives without a prior StartUpdate.
            if (previousProductInformation != null)
            {
                // A version the SDK could not report is sent as an empty string.
                args.PreviousEppSdkVersion = previousProductInformation.SdkVersion?.ToString() ?? string.Empty;
                args.PreviousEppEngineVersion = previousProductInformation.EngineVersion?.ToString() ?? string.Empty;
                args.PreviousEppVdfVersion = previousProductInformation.VdfVersion?.ToString() ?? string.Empty;
            }

            if (productInformation != null)
            {
                args.CurrentEppSdkVersion = productInformation.SdkVersion?.ToString() ?? string.Empty;
                args.CurrentEppEngineVersion = productInformation.EngineVersion?.ToString() ?? string.Empty;
                args.CurrentEppVdfVersion = productInformation.VdfVersion?.ToString() ?? string.Empty;
            }

            _telemetry.AvUpdateFinished(args);
        }

        private AvProductInformation GetEppVersions()
        {
            var info = new AvProductInformation();
            
            // Each version is queried separately; a failed query leaves only that property unset,
            // so the result can be partially filled.
            _productInformation.SdkVersion.MatchSuccess(v => info.SdkVersion = v);
            _productInformation.EngineVersion.MatchSuccess(v => info.EngineVersion = v);
            _productInformation.VdfVersion.MatchSuccess(v => info.VdfVersion = v);

            return info;
        }

        public void Dispose()
        {
            // Stops any watchdog or restart poll still pending.
            _updateSession.Dispose();
        }
    }
}
