/*
 * Base for jobs that hand issue details to resolver plugins and gather what they resolved and what
 * they could not. A derived class calls Start first, which records the session and the items to
 * exclude, then calls StartNextResolve for each scanner; that attaches this job to the scanner's
 * events before starting it. OnResolveFinished detaches them and merges the scanner's outcome into
 * the shared progress, the operation result, the restart flag and two thread-safe bags of items.
 * ResolveFinished is raised only through InvokeResolveFinished, so derived classes decide when the
 * whole job is done.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System;
using Dalrotia.Common.Guards;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using System.Collections.Concurrent;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public abstract class ResolveJob : Job
    {
        private int _sessionId;

        protected ResolveJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes) : base(scanners, issueTypes)
        {
            ResolvedFindings = new ConcurrentBag<Finding>();
            UnresolvedFindings = new ConcurrentBag<Finding>();
        }

        public event EventHandler<ResolveProgressEventArgs> ResolveProgressChanged;
        public event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        /// <summary>
        /// Gets the result of one or more scannings. It contains all Findings of all scanners that were
        /// started with issue types from this worker's issue types-list.
        /// </summary>
        public ConcurrentBag<Finding> ResolvedFindings { get; protected set; }

        public ConcurrentBag<Finding> UnresolvedFindings { get; }

        public IIssueDetail[] ItemsToExclude { get; protected set; }

        public bool RestartRequired { get; private set; }

        public virtual void Start(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            _sessionId = sessionId;
            // Copying to an array fixes the exclusion list once, so later changes to the caller's
            // sequence do not reach the scanners.
            ItemsToExclude = itemsToExclude.ToArray();
            InProgress = true;
        }

        /// <summary>
        /// The flag is sticky: once any scanner reports true it stays true, and later false reports
        /// leave it unchanged.
        /// </summary>
        public void UpdateRestartRequired(bool restartRequired)
        {
            if (restartRequired)
            {
                RestartRequired = true;
            }
        }

        protected void StartNextResolve(IIssueScannerResolver scanner)
        {
            // Handlers are attached before StartResolve so events raised while it runs are not
            // missed.
            scanner.ResolveFinished += OnResolveFinished;
            scanner.ResolveProgressChanged += OnResolveProgressChanged;

            scanner.StartResolve(_sessionId, ItemsToExclude);
        }

        protected virtual void OnResolveFinished(object sender, ResolveFinishedEventArgs e)
        {
            // The sender must be an IIssueScannerResolver, because it is needed to detach the
            // handlers and to read its issue types.
            var scanner = Guard.IsOfType<IIssueScannerResolver>(sender, nameof(sender));
            scanner.ResolveFinished -= OnResolveFinished;
            scanner.ResolveProgressChanged -= OnResolveProgressChanged;

            if (e.OperationResult == OperationResult.Success)
            {
                // Add finished progress for the scanner that finished
                if (FinishProgress(scanner, Progress))
                {
                    ResolveProgressChanged?.Invoke(this, new ResolveProgressEventArgs(Progress));
                }
            }

            // Only a failed resolve passes the scanner's issue type names on; success and any
            // other result pass an empty list.
            var issueTypes = e.OperationResult == OperationResult.Failure
                ? scanner.SupportedIssueTypes.Select(t => t.ToString()).ToArray()
                : new string[0];

            // The null-conditional calls let a scanner report no resolved or unresolved items at
            // all.
            e.ResolvedItems?.ForEach(f => ResolvedFindings.Add(f));
            e.UnresolvedItems?.ForEach(f => UnresolvedFindings.Add(f));
            UpdateOperationResult(e.OperationResult, issueTypes);
            UpdateRestartRequired(e.RestartRequired);
        }

        protected void OnResolveProgressChanged(object sender, ProgressEventArgs e)
        {
            var scanner = Guard.IsOfType<IIssueScannerResolver>(sender, nameof(sender));
            var issueTypes = scanner.SupportedIssueTypes;
            // The scanner's single progress value is copied to each issue type it supports, so a
            // scanner for types A and B reporting 40 sets both entries to 40.
            issueTypes.ForEach(t => Progress[t] = e.Progress);

            ResolveProgressChanged?.Invoke(this, new ResolveProgressEventArgs(Progress));
        }

        protected void InvokeResolveProgressChanged(ResolveProgressEventArgs args)
        {
            ResolveProgressChanged?.Invoke(this, args);
        }

        protected void InvokeResolveFinished(ResolveFinishedEventArgs args)
        {
            ResolveFinished?.Invoke(this, args);
        }
    }
}
