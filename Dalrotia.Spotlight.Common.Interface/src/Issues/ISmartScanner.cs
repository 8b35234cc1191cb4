/*
 * Runs issue scans and resolves for a session, announcing each phase through events: start,
 * progress, per-step finish and finish for scans, and start, progress and finish for resolves.
 * HasScanResults tells whether scan results exist; details for each IssueType come from GetDetails
 * or GetFreeDetails. StartResolve takes the issue types and an ExecutionMode, along with the
 * details to leave out.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public interface ISmartScanner
    {
        event EventHandler<EventArgs> ScanStarted;
        event EventHandler<ScanProgressEventArgs> ScanProgressChanged;
        event EventHandler<ScanStepFinishedEventArgs> ScanStepFinished;
        event EventHandler<ScanFinishedEventArgs> ScanFinished;

        event EventHandler<EventArgs> ResolveStarted;
        event EventHandler<ResolveProgressEventArgs> ResolveProgressChanged;
        event EventHandler<ResolveFinishedEventArgs> ResolveFinished;

        void StartScan(int sessionId, IEnumerable<IssueType> issueTypes, ScanContext context, ExecutionMode mode);
        void CancelScan();

        IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType);
        IEnumerable<IIssueDetail> GetDetails(IssueType issueType);
        void StartResolve(int sessionId, IEnumerable<IssueType> issueTypes, IEnumerable<IIssueDetail> itemsToExclude, ExecutionMode mode);
        bool HasScanResults { get; }
    }
}
