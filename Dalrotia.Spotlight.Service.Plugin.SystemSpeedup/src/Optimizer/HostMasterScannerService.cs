/*
 * Coordinates several optimizer scanners as one scan for a host client. The constructor gathers
 * the scanners, Start launches them all on a background task, Cancel stops them on another, and
 * GetStatus polls them to merge progress and found-item totals. A private ScanState field, read
 * and written without a lock, decides which calls are accepted. Reported progress only grows: both
 * the polled, weighted scanner progress and the smooth-progress provider's events raise the shared
 * _progress value under _synchObject with Math.Max. Cancel resets _stopped and CancelScanner sets
 * it again, so a following Start's worker waits for the cancel to end.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Dalrotia.Spotlight.Common.Communication.Host;
    using Dalrotia.Spotlight.Common.Communication.Interface;
    using Dalrotia.Spotlight.Common.Interface.Backends;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.SmoothProgress;
    using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
    using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
    using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
    using Dalrotia.Spotlight.Service.Core.Features;

    using DryIocAttributes;

    using Serilog;

    /// <summary>
    /// The scan service.
    /// </summary>
    [ExportEx(typeof(IMasterScannerServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public sealed class HostMasterScannerService : HostBaseService, IMasterScannerServiceHost
    {
        /// <summary>
        /// Max wait time for workers completing their work in case of abort. 
        /// </summary>
        private static readonly TimeSpan WorkersStopTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The logger for this component.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostMasterScannerService>();

        /// <summary>
        /// The user mode helper.
        /// </summary>
        private readonly IUserModeHelperBackend _userModeHelperBackend;

        /// <summary>
        /// The optimizer scanners by cleaner name.
        /// </summary>
        private readonly Dictionary<CleanerName, IOptimizerScannerService> _scanners = new Dictionary<CleanerName, IOptimizerScannerService>();

        /// <summary>
        /// All threads synch on.
        /// </summary>
        private readonly object _synchObject = new object();

        /// <summary>
        /// Cancel event.
        /// </summary>
        private readonly ManualResetEventSlim _stopped = new ManualResetEventSlim(true);

        /// <summary>
        /// The smooth progress provider.
        /// </summary>
        private SmoothProgressProvider _smoothProgressProvider;

        /// <summary>
        /// The scan state.
        /// </summary>
        private ScanState _state;

        /// <summary>
        /// The total progress.
        /// </summary>
        private ProgressDistributor _progressDistributor;

        /// <summary>
        /// The progress.
        /// </summary>
        private double _progress;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostMasterScannerService" /> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="optimizerScannerServices">The cleaner scanners.</param>
        /// <param name="userModeHelperBackend">The user mode helper.</param>
        /// <param name="featureSet">The product features.</param>
        public HostMasterScannerService(IHostCommunicationService communicationService, IEnumerable<IOptimizerScannerService> optimizerScannerServices, IUserModeHelperBackend userModeHelperBackend, IProductFeatureSet featureSet)
            : base(communicationService)
        {
            this._userModeHelperBackend = userModeHelperBackend;
            // The boot-time scanner is kept only when the product feature set contains this
            // feature; otherwise it is dropped before any scan can use it.
            var includeBootOptimizer = featureSet.Contains("IntegratedBootOptimizer") == true;

            // Scanners are added highest SpeedIndex first; Start later turns the same SpeedIndex
            // values into the progress weights.
            foreach (var item in optimizerScannerServices.OrderByDescending(item => item.SpeedIndex))
            {
                if (!includeBootOptimizer && item.CleanerName == CleanerName.BootTime)
                {
                    continue;
                }

                // Add throws on a second scanner with the same CleanerName, so each cleaner name
                // may be supplied only once.
                this._scanners.Add(item.CleanerName, item);
            }

            // An empty set is only logged here; the service is still built, and Start later
            // answers Error.
            if (!this._scanners.Any())
            {
                this._logger.Error("No optimizer-scanners found");
            }
        }

        /// <inheritdoc/>
        protected override Type ClientServiceType => typeof(IMasterScannerServiceClient);

        /// <inheritdoc/>
        public DefaultResponse Start(MasterServiceStartArgs args)
        {
            // Cancelling is also refused, so a new scan cannot overlap a cancel that is still
            // waiting for scanners; Initial and Finished both allow a restart.
            if (this.IsBusy() || this._state == ScanState.Cancelling)
            {
                this._logger.Warning("Cannot start scan in current state: {State}", this._state);

                return new DefaultResponse { Response = EResponse.Busy };
            }

            if (this._scanners.Count == 0)
            {
                this._logger.Error("Failed to resolve scanners.");

                return new DefaultResponse { Response = EResponse.Error };
            }

            // The session id reaches the user mode helper before any scanner starts, and each
            // scanner again through its start arguments.
            this._userModeHelperBackend.SessionId = args.SessionId;

            this._logger.Debug("Scanners count: {ScannersCount} ({Scanners})", this._scanners.Count, string.Join(",", this._scanners.Keys));
            // State and progress are reset synchronously, so a GetStatus right after Start reports
            // InProgress with 0 even before the worker runs.
            this._state = ScanState.Starting;
            this._progress = 0;
            this._smoothProgressProvider = new SmoothProgressProvider();
            // The caller gets Success as soon as the worker is queued; a scanner that fails to
            // start inside it is only logged and changes neither the returned response nor the
            // state.
            Task.Run(
                () =>
                {
                    // Waits for a pending cancel to set the event; the result is ignored, so after
                    // five seconds the scan starts anyway. With no cancel pending the event is
                    // already set and this returns at once.
                    this._stopped.Wait(WorkersStopTimeout);
                    // Each scanner's SpeedIndex becomes its share in the distributor, keyed by the
                    // cleaner name as a string; GetScannerStatistics looks up weights with the
                    // same string.
                    var times = this._scanners.ToDictionary(item => item.Key.ToString(), item => item.Value.SpeedIndex);
                    this._progressDistributor = new ProgressDistributor(times);
                    // The handler is attached before Run so early progress events reach _progress;
                    // StopSmoothProgress detaches it again.
                    this._smoothProgressProvider.ProgressChanged += this.OnSmoothProgressChanged;
                    this._smoothProgressProvider.Run();
                    foreach (var scanner in this._scanners)
                    {
                        this._logger.Verbose("Starting {Key} scanner", scanner.Key);
                        var scannerResult = scanner.Value.StartScan(new ScannerStartScanArgs { Priority = ScannerStartPriority.High, SessionId = args.SessionId });
                        if (scannerResult.Response != EResponse.Success)
                        {
                            this._logger.Error("Cannot start {Key} scanner. Response is {Response}.", scanner.Key, scannerResult.Response);
                        }
                    }

                    // InProgress is set only after every StartScan call has returned, so during
                    // the whole start phase Cancel is refused and GetStatus does not declare
                    // completion.
                    this._state = ScanState.InProgress;
                });

            return new DefaultResponse { Response = EResponse.Success };
        }

        /// <inheritdoc/>
        public DefaultResponse Cancel()
        {
            // While Starting the worker is still launching scanners, and in Initial or Finished
            // there is nothing to stop, so only InProgress is accepted.
            if (this._state != ScanState.InProgress)
            {
                this._logger.Warning("Cannot cancel scan in current state: {State}", this._state);

                return new DefaultResponse { Response = EResponse.Error };
            }

            // Resetting the event makes a later Start's worker block in its wait until
            // CancelScanner sets it again.
            this._stopped.Reset();
            this._state = ScanState.Cancelling;
            // Cancel returns Success at once; waiting for the scanners happens on the background
            // task, and GetStatus reports Cancelled until it ends.
            Task.Run(this.CancelScanner);

            return new DefaultResponse { Response = EResponse.Success };
        }

        /// <inheritdoc/>
        public MasterServiceStatusResponse<MasterScannerStatistics> GetStatus()
        {
            // The percentage is recomputed from every scanner on each poll; the out values are
            // running totals, not changes since the last poll.
            var percentage = this.GetScannerStatistics(out var junkFiles, out var moreSpace, out var pcIssues, out var bootItems);

            lock (this._synchObject)
            {
                // Math.Max keeps the reported value from going backwards, for example when
                // distributor weights replace the equal fallback weights or the smooth provider
                // has already pushed it higher.
                this._progress = Math.Max(this._progress, percentage);
            }

            // Completion is judged from the raw polled percentage, not the smoothed value, and
            // never while Starting. A sum just short of 100 through floating-point rounding still
            // counts as done.
            if (this._state != ScanState.Starting && percentage > 99.99)
            {
                this._state = ScanState.Finished;
                // The provider is stopped so its events end with the scan; later polls keep 100
                // because GetStatus only raises the value.
                this.StopSmoothProgress();
                this._progress = 100;
            }

            return new MasterServiceStatusResponse<MasterScannerStatistics>
            {
                Response = this.GetState(),
                Statistics = new MasterScannerStatistics
                {
                    Progress = this._progress,
                    Statistics = new List<MasterScannerDetail>
                                    {
                                        new MasterScannerDetail
                                        {
                                            // The junk-file count combines the DataUsageScanner,
                                            // RegistryCleaner and SystemCleaner results, while
                                            // MoreSpace is the found size of every scanner, not of
                                            // one cleaner.
                                            Scanner = MasterServiceScanner.SystemCleaner,
                                            Value = junkFiles
                                        },
                                        new MasterScannerDetail
                                        {
                                            Scanner = MasterServiceScanner.MoreSpace, Value = moreSpace
                                        },
                                        new MasterScannerDetail
                                        {
                                            Scanner = MasterServiceScanner.PrivacyCleaner,
                                            Value = pcIssues
                                        },
                                        new MasterScannerDetail
                                        {
                                            Scanner = MasterServiceScanner.BootTimeOptimizer,
                                            Value = bootItems
                                        }
                                    }
                }
            };
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // The provider may already be null after StopSmoothProgress; this call is not made
            // under _synchObject.
            this._smoothProgressProvider?.Dispose();
            this._stopped.Dispose();
        }

        /// <summary>
        /// Smooth progress event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The progress.</param>
        private void OnSmoothProgressChanged(object sender, ProgressEventArgs e)
        {
            // An event's value is divided by three: with 60, the shared value rises to at least
            // 20, and it is never lowered.
            var progress = e.Progress / 3.0;
            lock (this._synchObject)
            {
                this._progress = Math.Max(this._progress, progress);
            }
        }

        /// <summary>
        /// Wait while all scanners finished/cancelled.
        /// </summary>
        private void CancelScanner()
        {
            // first get as much scanners into cancelling state as possible
            foreach (var scanner in this._scanners)
            {
                // Cancel all scanners running in parallel
                if (scanner.Value.IsScanBusy)
                {
                    var result = scanner.Value.CancelScan();
                    // A scanner answering Cancelled already counts as stopped, so only other
                    // non-success answers are logged; the loop continues either way.
                    if (result.Response != EResponse.Success && result.Response != EResponse.Cancelled)
                    {
                        this._logger.Error("Cannot cancel {Key} scanner.", scanner.Key);
                    }
                }
            }

            // then wait until all scanners came back from canceling state
            var remainer = WorkersStopTimeout;
            // The five-second budget is shared by all scanners, not given to each. Example: a
            // first scanner busy for 3 s leaves 2 s, polled in 100 ms steps, for the rest; if it
            // uses all 5 s, later scanners are not waited for at all.
            foreach (var scanner in this._scanners)
            {
                while (scanner.Value.IsScanBusy && remainer > TimeSpan.Zero)
                {
                    Thread.Sleep(100);
                    remainer -= TimeSpan.FromMilliseconds(100);
                }
            }

            // The warning fires whenever the budget reached zero, even if the last scanner stopped
            // right on the final step.
            if (remainer <= TimeSpan.Zero)
            {
                this._logger.Warning("Timeout reached while waiting all scanners cancelled");
            }

            // Smooth progress is stopped while the state still refuses Start, so it never stops a
            // new run's provider. Initial comes before _stopped.Set(), so a queued Start sees the
            // finished cancel. GetState then reports Finished, not Cancelled, once the cancel is done.
            this.StopSmoothProgress();
            this._state = ScanState.Initial;
            this._stopped.Set();
        }

        /// <summary>
        /// The get current scanners state.
        /// </summary>
        /// <param name="junkFiles">Total junk files.</param>
        /// <param name="moreSpace">Total MoreSpace.</param>
        /// <param name="pcIssues">Total privacy issues.</param>
        /// <param name="bootItems">Total autostart items.</param>
        /// <returns>Current progress.</returns>
        private double GetScannerStatistics(out long junkFiles, out long moreSpace, out long pcIssues, out long bootItems)
        {
            // All totals start at zero, so with no scanners every total and the progress are 0.
            junkFiles = 0;
            moreSpace = 0;
            pcIssues = 0;
            bootItems = 0;

            var progress = 0.0;
            foreach (var scanner in this._scanners)
            {
                var statistics = scanner.Value.GetStatistics();
                this._logger.Verbose("{Key}: {Progress}", scanner.Key, statistics.Progress);
                // Each scanner's progress is scaled by its distributor weight; before Start's
                // worker builds the distributor, every scanner gets an equal 1/n. Example with
                // three scanners at 30, 60 and 90 and no distributor: 10 + 20 + 30 = 60.
                progress += statistics.Progress * (this._progressDistributor?.GetMaxProgress(scanner.Key.ToString()) ?? (1.0 / this._scanners.Count));

                switch (scanner.Key)
                {
                    case CleanerName.DataUsageScanner:
                    case CleanerName.RegistryCleaner:
                    case CleanerName.SystemCleaner:
                        junkFiles += statistics.TotalFoundItems;
                        break;

                    case CleanerName.PrivacyCleaner:
                    case CleanerName.RegistryPrivacyCleaner:
                        pcIssues += statistics.TotalFoundItems;
                        break;

                    case CleanerName.BootTime:
                        bootItems += statistics.TotalFoundItems;
                        break;

                    // Any other cleaner name throws, and the exception escapes GetStatus with no
                    // response, so every scanner kept by the constructor must belong to one of
                    // these groups.
                    default:
                        throw new ArgumentOutOfRangeException($"Not supported scanner: {scanner.Key}");
                }

                // Found size is summed over every scanner, whatever group its item count went to.
                moreSpace += statistics.TotalFoundSize;
            }

            return progress;
        }

        /// <summary>
        /// Get master scanner state.
        /// </summary>
        /// <returns>Client state.</returns>
        private EResponse GetState()
        {
            // Starting already counts as busy, so clients see InProgress from the moment Start
            // returns.
            if (this.IsBusy())
            {
                return EResponse.InProgress;
            }

            // Every non-busy state except Cancelling maps to Finished, including Initial before
            // any scan has run.
            return this._state != ScanState.Cancelling ? EResponse.Finished : EResponse.Cancelled;
        }

        /// <summary>
        /// Checks busy states.
        /// </summary>
        /// <returns>True if busy.</returns>
        private bool IsBusy()
        {
            // Cancelling is not busy here, so GetStatus reports Cancelled rather than InProgress
            // during a cancel, and Start has to check Cancelling separately.
            return this._state == ScanState.Starting || this._state == ScanState.InProgress;
        }

        /// <summary>
        /// Stop smooth progress.
        /// </summary>
        private void StopSmoothProgress()
        {
            // The same lock as the progress handler makes the check and the nulling atomic, so
            // concurrent callers of this method dispose the provider only once.
            lock (this._synchObject)
            {
                if (this._smoothProgressProvider == null)
                {
                    return;
                }

                // The handler is detached before disposal, and the field is nulled so later calls
                // return early.
                this._smoothProgressProvider.ProgressChanged -= this.OnSmoothProgressChanged;
                this._smoothProgressProvider.Dispose();
                this._smoothProgressProvider = null;
            }
        }

        /// <summary>
        /// Possible scan states.
        /// </summary>
        private enum ScanState
        {
            /// <summary>
            /// App starting state.
            /// </summary>
            Initial,

            /// <summary>
            /// Scanning is starting.
            /// </summary>
            Starting,

            /// <summary>
            /// Scanning is in progress.
            /// </summary>
            InProgress,

            /// <summary>
            /// Scanning is cancelling.
            /// </summary>
            Cancelling,

            /// <summary>
            /// Scanning is done.
            /// </summary>
            Finished
        }
    }
}
