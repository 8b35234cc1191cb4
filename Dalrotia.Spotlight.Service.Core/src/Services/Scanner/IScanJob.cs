/*
 * A scan job is started with a session id and a scan context, and it can be cancelled. It reports
 * progress, finished steps and completion through events, and it exposes its findings,
 * prerequisites, result and error messages.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IScanJob
    {
        event EventHandler<ScanProgressEventArgs> ScanProgressChanged;
        event EventHandler<ScanFinishedEventArgs> ScanFinished;
        event EventHandler<ScanStepFinishedEventArgs> ScanStepFinished;

        /// <summary>
        /// Findings, prerequisites and per-issue-type progress use concurrent collection types, so
        /// they can be read and written from several threads. ErrorMessages is a plain List.
        /// </summary>
        ConcurrentBag<Finding> Findings { get; }
        ConcurrentBag<Prerequisite> Prerequisites { get; }
        OperationResult OperationResult { get; }
        ConcurrentDictionary<IssueType, Progress> Progress { get; }
        List<string> ErrorMessages { get; }

        bool InProgress { get; }
        void Start(int sessionId, ScanContext context);
        void Cancel();

        /// <summary>
        /// Details for an issue type come from two separate queries: the free details and the
        /// general details.
        /// </summary>
        IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType);
        IEnumerable<IIssueDetail> GetDetails(IssueType issueType);
    }
}
