/*
 * Base for a plugin component that scans for one issue type and resolves what it found, running
 * each operation on a background task and reporting through events. StartScan and StartResolve
 * share IsRunning, so a request made while either is running gets an AlreadyRunning finished event
 * at once. Subclasses supply the work through ClearStorage, RunScan, RunResolve and SumUpItems.
 * The base drives timed scan progress and throttles resolve progress. It ends each started
 * operation with a 100% progress report and a finished event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support
{
    public abstract class ScannerResolverBase : IIssueScannerResolver
    {
        /// <summary>
        /// Time of the last raised resolve progress event. StartResolve resets it to MinValue, so
        /// the first UpdateResolveProgress call of each resolve always raises.
        /// </summary>
        private DateTime _lastResolveProgressUpdate = DateTime.MinValue;

        /// <summary>
        /// Milliseconds between scan progress ticks, the minimum gap between throttled resolve
        /// progress events, and the sleep between simulated resolve steps.
        /// </summary>
        private const int ProgressUpdateInterval = 500;

        protected abstract IssueType SupportedIssueType { get; }

        protected IResolverModeSelector ResolverModeSelector { get; }
        protected bool ResolveEnabled { get; }

        /// <summary>
        /// Token of the current scan, read when the scan ends; StartResolve sets it back to None.
        /// </summary>
        protected CancellationToken CancellationToken { get; private set; }

        protected ScannerResolverBase(ILogger logger, IRegistry registry, IResolverModeSelector resolverMode)
        {
            Logger = logger;
            ResolverModeSelector = resolverMode;

            // Only a stored value of exactly 1 sets this; 0, 2 or any other number clears it. The
            // third argument, 1, is the default handed to ReadInteger.
            ResolveEnabled = registry.ReadInteger(ProductDefinitions.RegKey, "ResolveEnabled", 1) == 1;
            CancellationToken = CancellationToken.None;
        }

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;

        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        public IEnumerable<IssueType> SupportedIssueTypes => new[] {SupportedIssueType};

        public bool IsRunning { get; protected set; }

        protected ILogger Logger { get; }

        protected int SessionId { get; private set; }

        public abstract IEnumerable<IIssueDetail> GetDetails(IssueType issueType);

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            Logger.Verbose("({SupportedIssueType}) StartScan command received", SupportedIssueType);
            // A scan is also refused while a resolve runs. The refusal reports zero findings,
            // which NotifyScanFinished turns into an empty finding list.
            if (IsRunning)
            {
                Logger.Warning("({SupportedIssueType}) There is already another scan running", SupportedIssueType);
                NotifyScanFinished(OperationResult.AlreadyRunning, 0, 0);
                return;
            }

            // Set before the background task starts, so IsRunning is already true when StartScan
            // returns.
            SessionId = sessionId;
            IsRunning = true;
            CancellationToken = cancellationToken;

            // Cleared on the caller's thread before any scan work starts.
            ClearStorage();

            Task.Run(() =>
            {
                ulong findings = 0;
                ulong freeFindings = 0;
                var result = OperationResult.Success;
                try
                {
                    Logger.Information("({SupportedIssueType}) Started scan", SupportedIssueType);

                    // RunScan runs on its own task so the outer task can poll it. Its out values
                    // land in the captured locals read by the finally block. If RunScan throws,
                    // Wait rethrows the exception wrapped in an AggregateException, which is
                    // caught below.
                    var scanTask = Task.Run(() => RunScan(out findings, out freeFindings));

                    var progress = 0.0;
                    var progressStep = ProgressStep();

                    // Progress is synthetic. Every 500 ms without completion raises one event,
                    // then progress grows by the step. With the default step of 5 the events read
                    // 0, 5, 10 and so on, reaching 100 at the 21st tick, about 10.5 s in, and
                    // staying there. A step that does not divide 100, such as 3, goes from 99 to
                    // 102.
                    while (!scanTask.Wait(ProgressUpdateInterval))
                    {
                        ScanProgressChanged?.Invoke(this, new ProgressEventArgs(progress));
                        if (progress < 100)
                            progress += progressStep;

                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "({SupportedIssueType}) Scan failed", SupportedIssueType);
                    result = OperationResult.Failed;
                }
                finally
                {
                    // The 100% report and the finished event are in finally, so a throwing RunScan
                    // still reports completion. It reports a failure then, unless cancellation was
                    // requested.
                    ScanProgressChanged?.Invoke(this, new ProgressEventArgs(100.0));

                    IsRunning = false;
                    // The token is read only here, after RunScan has ended. The base never stops
                    // RunScan itself, so acting on the token mid-scan is up to RunScan.
                    NotifyScanFinished(CancellationToken.IsCancellationRequested ? OperationResult.Canceled : result, findings, freeFindings);
                }
            });
        }

        /// <summary>
        /// By default free details are all details; overrides can narrow them.
        /// </summary>
        public virtual IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        protected abstract void ClearStorage();

        protected abstract void RunScan(out ulong findings, out ulong freeFindings);

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            Logger.Verbose("({SupportedIssueType}) StartResolve command received", SupportedIssueType);
            if (IsRunning)
            {
                Logger.Warning("({SupportedIssueType}) There is already another resolve running", SupportedIssueType);
                NotifyResolveFinished(OperationResult.AlreadyRunning, 0, 0);
                return;
            }

            SessionId = sessionId;
            IsRunning = true;
            // Resolve takes no token, so the stored scan token is replaced, and a resolve ends
            // only as Success or Failed.
            CancellationToken = CancellationToken.None;
            _lastResolveProgressUpdate = DateTime.MinValue;

            Task.Run(() =>
            {
                ulong totalResolved = 0;
                ulong totalUnresolved = 0;
                var result = OperationResult.Success;
                try
                {
                    Logger.Information("({SupportedIssueType}) Started resolve", SupportedIssueType);

                    // In the two None modes nothing is resolved: SumUpItems counts the items as
                    // unresolved. The return still runs the finally block, so the 100% report and
                    // the finished event are raised as usual.
                    if (ResolverModeSelector.Mode == ResolverMode.FreeNone ||
                        ResolverModeSelector.Mode == ResolverMode.ProNone)
                    {
                        // ToList runs on the background thread. A null itemsToExclude throws here
                        // and ends the resolve as Failed.
                        SumUpItems(itemsToExclude.ToList(), out totalUnresolved);
                        totalResolved = 0;
                        return;
                    }

                    RunResolve(itemsToExclude.ToList(), out totalResolved, out totalUnresolved);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "({SupportedIssueType}) Resolve failed", SupportedIssueType);
                    result = OperationResult.Failed;
                }
                finally
                {
                    // 100.0 always passes the throttle in UpdateResolveProgress, so the final
                    // event is not dropped, and it carries an empty localization id.
                    UpdateResolveProgress(100.0);
                    IsRunning = false;
                    NotifyResolveFinished(result, totalResolved, totalUnresolved);
                }
            });
        }

        protected virtual double ProgressStep()
        {
            return 5.0;
        }

        /// <summary>
        /// Throttles resolve progress for subclasses. An event is raised when more than 500 ms have
        /// passed since the last one, or whenever progress is above 99. For example, after an event
        /// at 40%, a call 300 ms later with 45% is dropped, while 99.5% is raised at any time.
        /// Events below 100 carry the issue type's localization id; 100 and above carry an empty
        /// one.
        /// </summary>
        protected void UpdateResolveProgress(double progress)
        {
            var now = DateTime.Now;

            if ((now - _lastResolveProgressUpdate).TotalMilliseconds > ProgressUpdateInterval ||
                progress > 99.0)
            {
                _lastResolveProgressUpdate = now;
                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(progress, progress >= 100.0 ? string.Empty : GetLocId()));
            }
        }

        /// <summary>
        /// Raises ten events, 10% through 100%, sleeping 500 ms after each, so it blocks the
        /// calling thread for about 5 s. It bypasses the throttle and leaves its timestamp
        /// unchanged.
        /// </summary>
        protected void SimulateResolveProgress()
        {
            Logger.Information("{SupportedIssueType} resolve simulation...", SupportedIssueType);

            for (var progress = 1; progress <= 10; progress++)
            {
                ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(progress * 10, progress == 10 ? string.Empty : GetLocId()));
                Thread.Sleep(ProgressUpdateInterval);
            }
        }

        protected abstract void RunResolve(List<IIssueDetail> itemsToExclude, out ulong resolved, out ulong unresolved);
        protected abstract void SumUpItems(List<IIssueDetail> itemsToExclude, out ulong total);

        protected virtual IEnumerable<Prerequisite> GetPrerequisites()
        {
            return null;
        }

        /// <summary>
        /// Linear search comparing each exclusion's Id with Equals, so each call makes one pass
        /// over the exclusion list.
        /// </summary>
        protected bool IsExcluded(string itemId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            return itemsToExclude.Any(exclusion => exclusion.Id.Equals(itemId));
        }

        public abstract bool ResolveEvenIfNothingWasReportedDueToLicense();

        /// <summary>
        /// Localization id for the in-progress resolve text; issue types not listed get an empty
        /// string.
        /// </summary>
        private string GetLocId()
        {
            switch (SupportedIssueType)
            {
                case IssueType.JunkFiles:
                    return "SFW_CleaningJunk";
                case IssueType.RegistryIssues:
                    return "SFW_FixingRegistry";
                case IssueType.StartupIssues:
                    return "SFW_OptimizingStartup";
                case IssueType.BrowserCookies:
                    return "SFW_CleaningCookies";
                default:
                    return string.Empty;
            }
        }


        private void NotifyScanFinished(OperationResult result, ulong findingsValue, ulong freeFindingsValue)
        {
            Logger.Information("({SupportedIssueType}) Finished scan ({FindingsValue}) with result {Result}",
                SupportedIssueType, findingsValue, result);

            // A zero count yields no Finding at all rather than a Finding with zero.
            var findings = findingsValue > 0
                ? new[]
                {
                    new Finding(SupportedIssueType, findingsValue, Severity.Low, freeFindingsValue)
                }
                : Enumerable.Empty<Finding>();

            // The message text is set only for AlreadyRunning. Prerequisites come from the
            // overridable GetPrerequisites, which returns null by default.
            ScanFinished?.Invoke(this, new ScanFinishedEventArgs(result, findings, GetPrerequisites(), result == OperationResult.AlreadyRunning ? "There is already another scan running" : null));
        }

        private void NotifyResolveFinished(OperationResult result, ulong totalResolved, ulong totalUnresolved)
        {
            Logger.Information("({SupportedIssueType}) Finished resolve ({TotalResolved}, {TotalUnresolved}) with result {Result}",
                SupportedIssueType, totalResolved, totalUnresolved, result);

            // Unlike the scan event, this always carries one resolved and one unresolved Finding,
            // even when both counts are zero. The unresolved one is Low only when its count is
            // above zero.
            ResolveFinished?.Invoke(this, new ResolveFinishedEventArgs(
                result,
                new[]
                {
                    new Finding(SupportedIssueType, totalResolved, Severity.None, ulong.MaxValue)
                },
                new[]
                {
                    new Finding(SupportedIssueType, totalUnresolved, totalUnresolved > 0 ? Severity.Low : Severity.None, ulong.MaxValue)
                }));
        }
    }
}
