/*
 * Runs queued scanners one after another with a shared cancellation token. It merges their
 * findings, prerequisites and per-issue-type progress into the base ScanJob collections. Start
 * stores the session and context that every scanner receives. StartNextScan dequeues a scanner,
 * hooks its events and starts it, and the scanner's finish handler unhooks it, merges its results
 * and calls StartNextScan again. When the queue empties or cancellation is requested,
 * AddMissingFindings runs and ScanFinished is raised with the combined result.
 */
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class SequentialScanJob : ScanJob, IScanJob, IDisposable
    {
        /// <summary>
        /// One token is passed to every scanner. Cancelling it signals the running scanner and
        /// stops further dequeuing.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private ScanContext _context;
        private int _sessionId;

        public event EventHandler<ScanProgressEventArgs> ScanProgressChanged;
        public event EventHandler<ScanFinishedEventArgs> ScanFinished;
        public event EventHandler<ScanStepFinishedEventArgs> ScanStepFinished;

        public SequentialScanJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes) : base(scanners, issueTypes)
        {
        }

        public void Start(int sessionId, ScanContext context)
        {
            _context = context;
            _sessionId = sessionId;
            InProgress = true;
            StartNextScan();
        }

        public void Cancel()
        {
            // Cancel does not raise ScanFinished itself. That happens when the running scanner
            // reports finishing and StartNextScan sees the cancellation request.
            _cts.Cancel();
            InProgress = false;
            UpdateOperationResult(OperationResult.Canceled, null);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cts?.Dispose();
            }
        }

        #region private methods

        private void StartNextScan()
        {
            // Cancellation is checked before dequeuing, so the remaining queued scanners are
            // skipped.
            if (!_cts.IsCancellationRequested && Queue.TryDequeue(out var scanner))
            {
                StartNextScan(scanner);
            }
            else
            {
                InProgress = false;
                AddMissingFindings();
                // Raised with the job as sender, which is how SmartScanner tells current jobs from
                // replaced ones.
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult, Findings, Prerequisites, ErrorMessages));
            }
        }

        private void StartNextScan(IIssueScannerResolver scanner)
        {
            InProgress = true;
            // Handlers are attached before StartScan, so a scanner that finishes synchronously is
            // still caught. In that case the chain recurses back into StartNextScan.
            scanner.ScanFinished += ScannerScanFinished;
            scanner.ScanProgressChanged += ScannerScanProgressChanged;
            scanner.StartScan(_sessionId, _cts.Token, _context);
        }

        private void ScannerScanProgressChanged(object sender, ProgressEventArgs e)
        {
            var scanner = Guard.IsOfType<IIssueScannerResolver>(sender, nameof(sender));
            // A scanner reports one value for all its types. Example: a scanner covering two issue
            // types that reports 40 sets both entries to 40.
            scanner.SupportedIssueTypes.ForEach(t => Progress[t] = e.Progress);
            ScanProgressChanged?.Invoke(this, new ScanProgressEventArgs(Progress));
        }

        private void ScannerScanFinished(object sender, ScanFinishedEventArgs e)
        {
            var scanner = Guard.IsOfType<IIssueScannerResolver>(sender, nameof(sender));
            // Unhooked before the next scanner starts, so each scanner's handlers stay attached
            // only for its own run.
            scanner.ScanFinished -= ScannerScanFinished;
            scanner.ScanProgressChanged -= ScannerScanProgressChanged;

            // The step event is raised with the scanner, not the job, as sender.
            ScanStepFinished?.Invoke(sender, new ScanStepFinishedEventArgs(e.OperationResult, e.Findings, e.Prerequisites, e.ErrorMessages, scanner.SupportedIssueTypes));
            // The job-level progress event is raised again only when FinishProgress returns true.
            if (FinishProgress(scanner, Progress))
            {
                ScanProgressChanged?.Invoke(this, new ScanProgressEventArgs(Progress));
            }

            e.Findings.ForEach(f => Findings.Add(f));

            // Prerequisites may be null and are then skipped; Findings is enumerated without a
            // null check.
            e.Prerequisites?.ForEach(p => Prerequisites.Add(p));
            UpdateOperationResult(e.OperationResult, e.ErrorMessages);

            StartNextScan();
        }

        #endregion
    }
}
