/*
 * Scans for outdated software and updates it on thread-pool tasks, reporting progress and
 * completion through events. StartScan empties the shared IssueStorage on the caller's thread,
 * then a background task runs the scan runner with a three-minute limit, filters and converts the
 * products it returns, and stores them before ScanFinished reports how many were stored.
 * StartResolve takes the stored issues minus the exclusions, puts them in the recent-attempt cache
 * for a day so later scans skip them, passes them to the resolve runner and marks the successful
 * ones Resolved before ResolveFinished is raised. GetDetails hands out the same storage, so
 * callers read results from it after the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    internal sealed class ScannerResolver : IIssueScannerResolver
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScannerResolver>(Component.SoftwareUpdater);
        private readonly IssueStorage _issueStorage;
        private readonly ITaskRunner _taskRunner;
        private readonly IScanRunner _scanRunner;
        private readonly IResolveRunner _resolveRunner;
        private readonly IOutdatedSoftwareIssueConverter _issueConverter;
        /// <summary>
        /// Issues that went into a resolve, keyed by issue Id and kept for one day; a scan drops
        /// every converted issue whose Id is still in here.
        /// </summary>
        private readonly IMemoryCache<OutdatedSoftwareIssueDetail> _recentUpdateAttempts;

        public ScannerResolver(
            IssueStorage issueStorage,
            ITaskRunner taskRunner,
            IScanRunner scanRunner,
            IResolveRunner resolveRunner,
            IOutdatedSoftwareIssueConverter issueConverter,
            IMemoryCache<OutdatedSoftwareIssueDetail> recentUpdateAttempts)
        {
            _issueStorage = issueStorage;
            _taskRunner = taskRunner;
            _scanRunner = scanRunner;
            _resolveRunner = resolveRunner;
            _issueConverter = issueConverter;
            _recentUpdateAttempts = recentUpdateAttempts;
        }

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;

        public event EventHandler<Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs> ScanFinished;

        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;

        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        /// <summary>
        /// A new single-element array is built on every read.
        /// </summary>
        public IEnumerable<IssueType> SupportedIssueTypes => new[] { IssueType.OutdatedSoftware };

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            _logger.Information("Scan Started");
            // Clearing happens before the background task starts, so GetDetails yields nothing
            // while the scan runs instead of the previous scan's issues.
            _issueStorage.Clear();

            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                // ScanAsync turns exceptions from the runner into a status plus messages, so
                // ScanFinished is still raised when the scan fails.
                var (status, errorMessages) = await ScanAsync(scanContext, cancellationToken);
                // Read after ScanAsync has returned; a failed or cancelled scan adds nothing, so
                // following the Clear above this is normally 0 in those cases.
                var outdatedSoftwareFound = _issueStorage.Count;
                _logger.Information("Scan finished. Outdated software found: {OutdatedSoftwareFound}.", outdatedSoftwareFound);
                ScanFinished?.Invoke(
                    this,
                    new Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs(
                        status,
                        CreateFindings(outdatedSoftwareFound, Severity.Error),
                        Enumerable.Empty<Prerequisite>(),
                        errorMessages));
            });
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense()
        {
            return false;
        }

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            _logger.Information("Resolve Started");

            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                // ResolveAsync catches every exception from the runner and returns empty,
                // unsucceeded results instead.
                var resolveResult = await ResolveAsync(itemsToExclude);

                _logger.Information(
                    "Resolve finished. Successfully updated: {Count}, failed: {Count1}. Restart required: {IsRestartRequired}",
                    resolveResult.SuccessfulIds.Count,
                    resolveResult.FailedIds.Count,
                    resolveResult.IsRestartRequired);
                RaiseResolveFinished(resolveResult);
            });
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            return GetDetails(issueType);
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            // Returns the storage object itself, so enumerating it later shows the current
            // contents, including states changed by a resolve.
            return issueType == IssueType.OutdatedSoftware ? _issueStorage : Enumerable.Empty<OutdatedSoftwareIssueDetail>();
        }

        private async Task<(OperationResult, List<string>)> ScanAsync(ScanContext scanContext, CancellationToken cancellationToken)
        {
            var errorMessages = new List<string>();
            var progressListener = new ProgressListener();

            try
            {
                progressListener.ProgressChanged += OnScanProgressChanged;
                // The scan is given three minutes. A runner-reported Timeout state becomes
                // Failure, and a thrown TimeoutException below is also reported as Failure with no
                // issues added.
                var scanResult = await _scanRunner.ScanAsync(TimeSpan.FromMinutes(3), progressListener, cancellationToken);
                // A runner that reports Cancelled or Timeout gives Failure, whereas a thrown
                // TaskCanceledException below gives Canceled; nothing is stored unless the state
                // is neither of these.
                var status = scanResult.State == ScanState.Cancelled || scanResult.State == ScanState.Timeout
                    ? OperationResult.Failure
                    : OperationResult.Success;
                if (status == OperationResult.Success)
                {
                    // Order matters: products are filtered, converted to issue details, then
                    // dropped if their Id was resolved within the last day. E.g. outdated products
                    // A and B with A updated yesterday store only B.
                    _issueStorage.AddRange(scanResult.Products.Values.Where(product => ShouldReportProduct(product, scanContext))
                        .Select(_issueConverter.ToDomain)
                        .Where(issue => !_recentUpdateAttempts.Contains(issue.Id)));
                }

                return (status, errorMessages);
            }
            catch (TaskCanceledException)
            {
                _logger.Information("Scan was canceled.");
                return (OperationResult.Canceled, errorMessages);
            }
            catch (TimeoutException)
            {
                _logger.Warning("Scan timed out.");
                return (OperationResult.Failure, errorMessages);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Scan failed.");
                // The message combines the exception's type name and text.
                errorMessages.Add($"Software scan failed: {ex.GetType()} - {ex.Message}");
                return (OperationResult.Failure, errorMessages);
            }
            finally
            {
                // Detaching stops this listener from forwarding any later reports to
                // ScanProgressChanged.
                progressListener.ProgressChanged -= OnScanProgressChanged;
            }
        }

        /// <summary>
        /// With AlwaysReport every outdated product counts; in any other context optional products
        /// are skipped even when outdated.
        /// </summary>
        private static bool ShouldReportProduct(ExtendedProduct product, ScanContext scanContext)
        {
            return scanContext == ScanContext.AlwaysReport
                ? product.State.IsOutdated()
                : product.State.IsOutdated() && product.IsOptional == false;
        }

        private async Task<ResolveResults> ResolveAsync(IEnumerable<IIssueDetail> itemsToExclude)
        {
            // Matching is by Id. E.g. stored A, B, C with B excluded leaves A and C; an empty
            // exclusion list keeps everything.
            var remainingIssues = _issueStorage.Where(x => itemsToExclude.All(y => y.Id != x.Id)).ToList();
            // The cache entries are written before the runner is called, so even issues whose
            // update fails are hidden from scans for the next day.
            remainingIssues.ForEach(issue => _recentUpdateAttempts.Set(issue.Id, issue, TimeSpan.FromDays(1)));

            var progressListener = new ProgressListener();
            try
            {
                progressListener.ProgressChanged += OnResolveProgressChanged;
                var resolveResult = await _resolveRunner.ResolveAsync(remainingIssues, progressListener);
                // Only SuccessfulIds from a succeeded run change any state; a failed run leaves
                // all stored issues as they were.
                if (resolveResult.IsSucceeded)
                {
                    // process results as soon as possible,
                    // otherwise the UI client won't be able to report them properly
                    // because it uses the statuses, and they are queried after resolving
                    _issueStorage.Where(x => resolveResult.SuccessfulIds.Contains(x.Id))
                        .ForEach(x => x.State = State.Resolved);
                }

                return resolveResult;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Resolve failed");
                // Empty lists with IsSucceeded false make RaiseResolveFinished report Failure with
                // zero successes and zero failures.
                return new ResolveResults(Array.Empty<string>(), Array.Empty<string>(), false);
            }
            finally
            {
                progressListener.ProgressChanged -= OnResolveProgressChanged;
            }
        }

        private void OnScanProgressChanged(object sender, ProgressEventArgs eventArgs)
        {
            ScanProgressChanged?.Invoke(this, eventArgs);
        }

        private void RaiseResolveFinished(ResolveResults resolveResult)
        {
            // E.g. a succeeded run with 3 successful and 1 failed Id yields Success, an Info
            // finding of 3 and an Error finding of 1.
            var operationResult = resolveResult.IsSucceeded ? OperationResult.Success : OperationResult.Failure;
            var successfulResults = CreateFindings(resolveResult.SuccessfulIds.Count, Severity.Info);
            var failedResults = CreateFindings(resolveResult.FailedIds.Count, Severity.Error);
            var resolveFinishedDetails = new ResolveFinishedEventArgs(
                operationResult,
                successfulResults,
                failedResults,
                resolveResult.IsRestartRequired);
            ResolveFinished?.Invoke(this, resolveFinishedDetails);
        }

        private void OnResolveProgressChanged(object sender, ProgressEventArgs e)
        {
            // Forwards the sender it received, the ProgressListener, while scan progress is
            // re-raised with this object as sender.
            ResolveProgressChanged?.Invoke(sender, e);
        }

        private Finding[] CreateFindings(int value, Severity severity)
        {
            return new[]
            {
                new Finding(IssueType.OutdatedSoftware, Convert.ToUInt64(value), severity, ulong.MaxValue),
            };
        }

        /// <summary>
        /// Report raises ProgressChanged synchronously on whatever thread the runner reports from.
        /// </summary>
        private class ProgressListener : IProgress<ProgressEventArgs>
        {
            public event EventHandler<ProgressEventArgs> ProgressChanged;

            public void Report(ProgressEventArgs value)
            {
                ProgressChanged?.Invoke(this, value);
            }
        }
    }
}
