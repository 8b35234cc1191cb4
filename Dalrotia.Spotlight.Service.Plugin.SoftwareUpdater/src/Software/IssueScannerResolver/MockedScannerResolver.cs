/*
 * Stands in for a real outdated-software scanner and resolver. A scan clears the shared issue
 * storage and refills it from MockedIssuesProvider on a background task. A resolve marks every
 * stored issue whose Id is not excluded as resolved, one every half second. Both start with
 * Task.Run and return at once, so results reach callers only through events: ScanProgressChanged
 * then ScanFinished, or one ResolveProgressChanged per item then ResolveFinished. The injected
 * IssueStorage is shared state: GetDetails hands it out directly, and resolve changes the State of
 * its entries in place.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    public class MockedScannerResolver : IIssueScannerResolver
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<MockedScannerResolver>(Component.SWU);
        private readonly IssueStorage _issueStorage;

        public MockedScannerResolver(IssueStorage issueStorage)
        {
            _issueStorage = issueStorage;
        }

        public event EventHandler<ProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ProgressEventArgs> ResolveProgressChanged;

        public event EventHandler<Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        public IEnumerable<IssueType> SupportedIssueTypes { get; } = Enumerable.Empty<IssueType>();

        public void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext)
        {
            _logger.Information("Mocked StartScan Called");
            // The token goes only to Task.Run, so it prevents the scan only if it is already
            // cancelled before the task starts; PerformScan never checks it.
            Task.Run(PerformScan, cancellationToken);
        }

        public bool ResolveEvenIfNothingWasReportedDueToLicense() => false;

        public void StartResolve(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            _logger.Information("Mocked StartResolve Called");
            // No cancellation is possible here, and PerformResolve catches its own exceptions, so
            // the discarded task does not fault.
            Task.Run(async () => await PerformResolve(itemsToExclude));
        }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType) => GetDetails(issueType);

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            switch (issueType)
            {
                case IssueType.OutdatedSoftware:
                    // Returns the live storage rather than a copy, so a later scan or resolve
                    // shows through to whoever holds this sequence.
                    return _issueStorage;
                default:
                    return Enumerable.Empty<OutdatedSoftwareIssueDetail>();
            }
        }

        private void PerformScan()
        {
            OperationResult operationResult = OperationResult.Success;

            try
            {
                // Cleared first so that repeated scans replace the issues instead of adding to
                // them.
                _issueStorage.Clear();
                _issueStorage.AddRange(MockedIssuesProvider.GetIssueStorage());
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Mocked StartScan Failed");
                operationResult = OperationResult.Error;
            }
            finally
            {
                // Kept in finally so listeners always get 100% and ScanFinished, even on error;
                // the count is whatever storage holds then, for example 0 if the provider call
                // threw after Clear.
                RaiseScanProgressChanged(100);
                RaiseScanFinished(operationResult, new[] {
                    new Finding(IssueType.OutdatedSoftware,  (ulong)_issueStorage.Count, Severity.High, ulong.MaxValue)
                }, Enumerable.Empty<Prerequisite>());
            }
        }

        private void RaiseScanProgressChanged(int percent) => ScanProgressChanged?.Invoke(this, new ProgressEventArgs(percent, "", "", ""));

        private void RaiseScanFinished(OperationResult operationResult, IEnumerable<Finding> findings,
            IEnumerable<Prerequisite> prerequisites) =>
            ScanFinished?.Invoke(this, new Dalrotia.Spotlight.Common.Interface.Issues.ScanFinishedEventArgs(operationResult, findings, prerequisites));

        private async Task PerformResolve(IEnumerable<IIssueDetail> itemsToExclude)
        {
            OperationResult operationResult = OperationResult.Success;
            List<OutdatedSoftwareIssueDetail> issuesToFix = null;

            try
            {
                // Keeps each stored issue whose Id matches no excluded detail, by a nested scan of
                // both lists. If itemsToExclude is null and storage is not empty, this throws, and
                // issuesToFix stays null.
                issuesToFix = _issueStorage.Where(i => itemsToExclude.All(itemToExclude => itemToExclude.Id != i.Id))
                                           .ToList();

                var totalProgress = 0;
                foreach (var issue in issuesToFix)
                {
                    // This adds 100 / Count each step, in integer division: with 3 issues the
                    // values are 33, 66, 99, so the last report can stay below 100. Count is at
                    // least 1 inside the loop.
                    totalProgress += 100 / issuesToFix.Count;
                    // SWU_Updating is passed as the infoLocId, with the issue's display name as
                    // its parameter.
                    RaiseResolveProgressChanged(totalProgress, "SWU_Updating", issue.DisplayName);

                    await Task.Delay(500);
                    issue.State = State.Resolved;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Mocked StartResolve Failed");
                operationResult = OperationResult.Error;
            }
            finally
            {
                // issuesToFix is null when filtering threw, so both counts fall back to 0.
                // Otherwise the filtered list is split by State into resolved and unresolved
                // counts, and a restart is never requested.
                RaiseResolveFinished(operationResult, new[] {
                    new Finding(IssueType.OutdatedSoftware, (ulong)(issuesToFix?.Count(m => m.State == State.Resolved) ?? 0), Severity.Unknown, ulong.MaxValue)
                }, new[] {
                    new Finding(IssueType.OutdatedSoftware,  (ulong)(issuesToFix?.Count(m => m.State != State.Resolved) ?? 0), Severity.High, ulong.MaxValue)
                }, false);
            }
        }

        private void RaiseResolveProgressChanged(int percent, string infoLocId, string infoParameter) =>
            ResolveProgressChanged?.Invoke(this, new ProgressEventArgs(percent, infoLocId, infoParameter, ""));

        private void RaiseResolveFinished(OperationResult operationResult, IEnumerable<Finding> resolvedItems,IEnumerable<Finding> unresolvedItems, bool restartRequired) =>
            ResolveFinished?.Invoke(this,
                new ResolveFinishedEventArgs(operationResult, resolvedItems, unresolvedItems, restartRequired));
    }
}
