/*
 * Declares a scanner contract: it lists the issue types it covers, and StartScan, given a session
 * id, cancellation token and scan context, returns nothing and reports only through progress and
 * finished events.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    public interface IIssueScanner
    {
        IEnumerable<IssueType> SupportedIssueTypes { get; }

        event EventHandler<ProgressEventArgs> ScanProgressChanged;
        event EventHandler<ScanFinishedEventArgs> ScanFinished;

        void StartScan(int sessionId, CancellationToken cancellationToken, ScanContext scanContext);
    }
}
