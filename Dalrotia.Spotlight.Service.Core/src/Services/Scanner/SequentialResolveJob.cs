/*
 * Resolve job that runs its scanners one at a time. Start and each finished resolve dequeue the
 * next scanner from the base Queue and start it. When the queue is empty, ResolveFinished is
 * raised with the results the base class has gathered.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public class SequentialResolveJob : ResolveJob
    {
        public SequentialResolveJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes) : base(scanners, issueTypes)
        {
        }

        public override void Start(int sessionId, IEnumerable<IIssueDetail> itemsToExclude)
        {
            // The base start runs before the first dequeue.
            base.Start(sessionId, itemsToExclude);
            StartNextResolve();
        }

        protected override void OnResolveFinished(object sender, ResolveFinishedEventArgs args)
        {
            // The base handler processes this scanner's result before the next scanner is started.
            base.OnResolveFinished(sender, args);
            StartNextResolve();
        }

        private void StartNextResolve()
        {
            if (Queue.TryDequeue(out var scanner))
            {
                StartNextResolve(scanner);
            }
            else
            {
                // An empty queue at Start ends the job immediately with whatever the base class
                // holds.
                InvokeResolveFinished(new ResolveFinishedEventArgs(OperationResult, ResolvedFindings, UnresolvedFindings, ErrorMessages, RestartRequired));
            }
        }
    }
}
