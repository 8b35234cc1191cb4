/*
 * Runs a scan by starting the queued scanners at once. Scanners whose first supported issue type
 * is in a small fixed set are held back in a ScannerQueue, which is started as one scanner after
 * all the others. Each started scanner reports progress and completion back through handlers here.
 * One lock guards writes to the Progress dictionary and a second guards the merging of results and
 * the check for the last scanner. The scanner that empties the list of running scanners adds
 * missing findings and raises the single ScanFinished event. Cancel signals the shared token and
 * raises ScanFinished with Canceled right away.
 */
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class ParallelScanJob : ScanJob, IScanJob, IDisposable
    {
        /// <summary>
        /// Only a scanner's first supported issue type is compared with this set, so a scanner
        /// listing these types later is still started in parallel.
        /// </summary>
        private readonly IEnumerable<IssueType> _sequentialScannerTypes = new[]
        {
            IssueType.BrokenPermissions,
            IssueType.MissingPermissions,
        };

        // Use a Cancellation Token Source object to signalize other tasks if the operation should be stopped
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        // List for currently processed scanners
        private readonly SynchronizedCollection<IIssueScannerResolver> _currentScanners =
            new SynchronizedCollection<IIssueScannerResolver>();

        // Queue for scanners which access the Registry and run sequentially
        private readonly ScannerQueue _scannerQueue = new ScannerQueue();

        // Lock for serialize access to Progress dictionary
        private readonly object _progressLock = new object();

        // Lock for serialize merging of scanner results and the last-scanner check
        private readonly object _finishLock = new object();

        public ParallelScanJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes)
            : base(scanners, issueTypes)
        {
        }

        public event EventHandler<ScanProgressEventArgs> ScanProgressChanged;

        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        public event EventHandler<ScanStepFinishedEventArgs> ScanStepFinished;

        public void Start(int sessionId, ScanContext context)
        {
            InProgress = true;
            // Empties the sequential queue of scanners from any earlier call before it is
            // refilled.
            _scannerQueue.Clear();
            // Start all scanners
            while (Queue.TryDequeue(out IIssueScannerResolver scanner))
            {
                // Every dequeued scanner is tracked here, including those routed to the sequential
                // queue. The job counts as finished only once this list is empty.
                _currentScanners.Add(scanner);

                // Test if scanner accesses the Registry
                if (_sequentialScannerTypes.Any(it => it == scanner.SupportedIssueTypes.FirstOrDefault()))
                {
                    // Add scanner to the sequential queue
                    _scannerQueue.Add(scanner);
                }
                else
                {
                    StartNextScan(sessionId, scanner, context);
                }
            }

            // Start all scanners which access the Registry sequential
            StartNextScan(sessionId, _scannerQueue, context);
        }

        public void Cancel()
        {
            _cts.Cancel();
            InProgress = false;
            // UpdateOperationResult replaces the stored result only when Canceled compares greater
            // than it.
            UpdateOperationResult(OperationResult.Canceled, null);

            // Raised without waiting for running scanners; they only see the cancelled token.
            ScanFinished?.Invoke(this,
                new ScanFinishedEventArgs(OperationResult.Canceled, Findings, Prerequisites, ErrorMessages));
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
                // The token source is the only resource released here.
                _cts?.Dispose();
            }
        }

        /// <summary>
        /// Handlers are attached before StartScan, so an event raised during that call still
        /// reaches the job.
        /// </summary>
        private void StartNextScan(int sessionId, IIssueScanner scanner, ScanContext context)
        {
            scanner.ScanFinished += ScannerScanFinished;
            scanner.ScanProgressChanged += ScannerScanProgressChanged;

            scanner.StartScan(sessionId, _cts.Token, context);
        }

        private void ScannerScanProgressChanged(object sender, Service.Plugin.Interface.ProgressEventArgs e)
        {
            var scanner = Guard.IsOfType<IIssueScanner>(sender, nameof(sender));
            // Serialize access to Progress dictionary
            lock (_progressLock)
            {
                // Every issue type of the scanner is given the same e.Progress instance, so they
                // share one percentage.
                scanner.SupportedIssueTypes.ForEach(t => Progress[t] = e.Progress);
            }

            ScanProgressChanged?.Invoke(this, new ScanProgressEventArgs(Progress));
        }

        private void ScannerScanFinished(object sender, ScanFinishedEventArgs e)
        {
            IIssueScannerResolver scanner = Guard.IsOfType<IIssueScannerResolver>(sender, nameof(sender));

            // Detaching first stops any later event from this scanner from reaching the job.
            scanner.ScanFinished -= ScannerScanFinished;
            scanner.ScanProgressChanged -= ScannerScanProgressChanged;

            // The scanner, not the job, is passed as the sender of the step event.
            ScanStepFinished?.Invoke(sender,
                new ScanStepFinishedEventArgs(
                    e.OperationResult, e.Findings, e.Prerequisites, e.ErrorMessages, scanner.SupportedIssueTypes));

            bool progressNeedsUpdate = false;

            lock (_progressLock)
            {
                // FinishProgress adds missing types at 100 and forces the scanner's other types to
                // 100. For example, with A at 40 and B absent, B is added at 100, A is set to 100,
                // and it returns true.
                progressNeedsUpdate = FinishProgress(scanner, Progress);
            }
            if (progressNeedsUpdate)
            {
                ScanProgressChanged?.Invoke(this, new ScanProgressEventArgs(Progress));
            }

            bool allScannersDone;
            lock (_finishLock)
            {
                // Removal and the emptiness check share one lock, so the thread whose removal
                // empties the list is the one that sees it as done.
                _currentScanners.Remove(scanner);

                e.Findings.ForEach(f => Findings.Add(f));
                // Prerequisites may be null, unlike Findings.
                e.Prerequisites?.ForEach(p => Prerequisites.Add(p));

                // Keeps the greatest result seen so far and appends this scanner's error messages.
                UpdateOperationResult(e.OperationResult, e.ErrorMessages);

                allScannersDone = Queue.IsEmpty && _currentScanners.Count == 0;
                if (allScannersDone)
                {
                    AddMissingFindings();
                    // All scanners done
                    InProgress = false;
                }
            }

            if (allScannersDone)
            {
                // Raised outside the lock, once, by the last finishing scanner.
                ScanFinished?.Invoke(this, new ScanFinishedEventArgs(OperationResult, Findings, Prerequisites, ErrorMessages));
            }
        }
    }
}
