using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    /// <summary>
    /// Base for scan and resolve jobs: owns the work queue, per-issue-type progress, the worst
    /// result seen so far and the collected error messages.
    /// </summary>
    public abstract class Job
    {
        protected IEnumerable<IIssueScannerResolver> Scanners { get; }

        // Use for issue scan only
        protected IEnumerable<IssueType> IssueTypes { get; }

        protected Job(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes)
        {
            Scanners = scanners;
            IssueTypes = issueTypes;

            // When issue types are given, the queue follows their order, so a scanner supporting
            // several requested types is queued once per matching type.
            Queue = new ConcurrentQueue<IIssueScannerResolver>(GetOrderedScannersList(Scanners, IssueTypes));
            // Need to initialize this one here because of Parallel Scan.
            // If not filled from the beginning, the progress of all issue types will be updated
            // with every output of a step, which is wrong
            Progress = new ConcurrentDictionary<IssueType, Progress>();
            ErrorMessages = new List<string>();

            // A type shared by two scanners keeps the entry from whichever is listed later.
            scanners.ForEach(s =>
                s.SupportedIssueTypes.ForEach(i => Progress[i] = new Progress()));
        }

        /// <summary>
        /// Gets operation result value
        /// </summary>
        public OperationResult OperationResult { get; private set; }

        /// <summary>
        /// Gets progress value
        /// </summary>
        public ConcurrentDictionary<IssueType, Progress> Progress { get; }

        /// <summary>
        /// Gets error messages list
        /// </summary>
        public List<string> ErrorMessages { get; private set; }

        /// <summary>
        /// Gets value which indicates if job is in progress
        /// </summary>
        public bool InProgress { get; protected set; }

        // Queue of <IIssueScanner> instances to process
        protected ConcurrentQueue<IIssueScannerResolver> Queue { get; }

        /// <summary>
        /// Updates the overall resolution result. Always makes sure it is reporting the worst possible result.
        /// 
        /// Considering the Sequential Scan and Sequential Resolve, the usual outcomes
        /// will be success, success_reboot or error
        /// Considering the Parallel Scan and Parallel Resolve, the usual outcomes
        /// will be success or error
        /// </summary>
        /// <param name="operationResult">Result</param>
        /// <param name="operationErrorMessages">Ex. Error messages</param>
        protected void UpdateOperationResult(OperationResult operationResult, IEnumerable<string> operationErrorMessages)
        {
            // This relies on OperationResult enum values being ordered by severity, so a larger
            // value means a worse outcome and a later success never hides an earlier error.
            if (operationResult > OperationResult)
            {
                OperationResult = operationResult;
            }

            // Null is allowed and adds no messages.
            if (operationErrorMessages != null)
            {
                ErrorMessages.AddRange(operationErrorMessages);
            }
        }

        /// <summary>
        /// For all the issue types that do not have finding reported, will create a
        /// finding which will allow showing that everything is fine in the UI
        /// </summary>
        /// <param name="scanner">Scanner</param>
        /// <param name="progress">Progress Entries</param>
        /// <returns>Complete the progress with 100 for all the issue types that do not have an issue
        /// reported, because the outcome is no errors detected</returns>
        protected bool FinishProgress(IIssueScannerResolver scanner,
            IDictionary<IssueType, Progress> progress)
        {
            bool didEntriesAlreadyHaveProgressOrNeededToBeModified = false;
            // The caller passes a dictionary that may lack some of this scanner's types; a missing
            // type is taken to mean nothing was reported for it.
            if (scanner.SupportedIssueTypes.Any(t => !progress.ContainsKey(t)))
            {
                // If progress does not contain the issue type and therefore this class
                // did not update 100% when finishing the scan this means that there are no
                // errors/findings for this issue type
                scanner.SupportedIssueTypes.Where(t => !progress.ContainsKey(t))
                    .ForEach(u => progress[u] = new Progress { Percent = 100 });
                // The return value tells the caller whether to raise a fresh progress event.
                didEntriesAlreadyHaveProgressOrNeededToBeModified = true;
            }

            // Types already present but not at 100 percent are forced to 100 as well, so every
            // supported type of this scanner ends complete.
            if (scanner.SupportedIssueTypes.Any(t => !FloatUtils.NearlyEquals(progress[t].Percent, 100)))
            {
                // If we are resolving only one or more of the issue types of the scanner
                // for example Antivirus issue types: FloatingLicense, FullProtection, RealTimeProtection,
                // webshield, outdated VdfDate
                // we will resolve only FullProtection and RealTimeProtection issue types, but the rest
                // of them might have issues than the ones that were resolved and
                // we still want to update the progress only for the resolved ones,
                // so we show a 100% progress to the resolution screen
                scanner.SupportedIssueTypes.ForEach(t => progress[t].Percent = 100);
                didEntriesAlreadyHaveProgressOrNeededToBeModified = true;
            }
            return didEntriesAlreadyHaveProgressOrNeededToBeModified;
        }

        private static IEnumerable<IIssueScannerResolver> GetOrderedScannersList(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes)
        {
            // Null or empty issue types keep the scanners in their given order, each listed once.
            if (issueTypes == null || !issueTypes.Any())
            {
                return scanners;
            }
            // Example: types [A, B] with scanner S supporting both yields [S, S].
            return issueTypes.SelectMany(issueType => scanners, (issueType, scanner) => new { issueType, scanner })
                .Where((item) => item.scanner.SupportedIssueTypes.Contains(item.issueType))
                .Select((item) => item.scanner).ToList();
        }
    }
}
