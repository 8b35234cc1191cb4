using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class ParallelResolveJob : ResolveJob
    {
        private int _totalIssueTypesCount;
        private int _fixedIssuesTypesCount;

        public ParallelResolveJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes)
            : base(scanners, issueTypes)
        {
            // Completion is counted per started scanner; the count is set again in Start from the
            // queued scanners. The final event fires only when the number of finished resolves
            // equals this count, so the two must line up.
            _totalIssueTypesCount = issueTypes.Count();
        }

        public override void Start(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            base.Start(sessionId, itemsToExclude);

            _totalIssueTypesCount = Queue.Count;

            // All resolves are started at once; completion is detected by counting in
            // OnResolveFinished.
            while (Queue.TryDequeue(out IIssueScannerResolver scanner))
            {
                StartNextResolve(scanner);
            }
        }

        protected override void OnResolveFinished(object sender, ResolveFinishedEventArgs args)
        {
            base.OnResolveFinished(sender, args);

            // Interlocked is making sure that even if the threads are accessing this block of code,
            // only one can access it and modify the value of _fixedIssuesTypesCount at a time (atomic operation)
            if (Interlocked.Increment(ref _fixedIssuesTypesCount) == _totalIssueTypesCount)
            {
                // All operations finished
                InvokeResolveFinished(new ResolveFinishedEventArgs(
                    OperationResult, ResolvedFindings, UnresolvedFindings, ErrorMessages, RestartRequired));
            }
        }
    }
}
