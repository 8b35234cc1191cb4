/*
 * Builds scan and resolve jobs and picks the parallel or sequential class from the execution mode.
 * For real jobs, the injected scanner resolvers are first narrowed to those that support any
 * requested issue type, or that return true from ResolveEvenIfNothingWasReportedDueToLicense. Fake
 * resolve jobs skip the injected scanners and get one FakeScannerResolver per requested issue type
 * instead. The requested issue types are always passed on to the job as well.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Service;
using Dalrotia.Spotlight.Common.Interface.Service.Scanner;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IJobFactory))]
    public class JobFactory : IJobFactory
    {
        private readonly IEnumerable<IIssueScannerResolver> _issueScanners;

        /// <summary>
        /// The enumerable is stored as given and filtered again each time a job is created.
        /// </summary>
        public JobFactory(IEnumerable<IIssueScannerResolver> issueScanners)
        {
            _issueScanners = issueScanners;
        }

        /// <summary>
        /// Builds IScanJob object
        /// </summary>
        /// <param name="executionMode">Programm's execution mode Enum</param>
        /// <param name="issueTypes">Issue types list</param>
        /// <returns>New ScanJob instance</returns>
        public IScanJob CreateScanJob(ExecutionMode executionMode, List<IssueType> issueTypes)
        {
            // Any mode other than Parallel falls through to the sequential job.
            if (executionMode == ExecutionMode.Parallel)
                return new ParallelScanJob(FilterScannerResolvers(issueTypes), issueTypes);
            else
                return new SequentialScanJob(FilterScannerResolvers(issueTypes), issueTypes);
        }

        /// <summary>
        /// Builds ResolveJob object
        /// </summary>
        /// <param name="executionMode">Programm's execution mode Enum</param>
        /// <param name="issueTypes">Issue types list</param>
        /// <returns>New ResolveJob instance</returns>
        public ResolveJob CreateResolveJob(ExecutionMode executionMode, List<IssueType> issueTypes)
        {
            if (executionMode == ExecutionMode.Parallel)
                return new ParallelResolveJob(FilterScannerResolvers(issueTypes), issueTypes);
            else
                return new SequentialResolveJob(FilterScannerResolvers(issueTypes), issueTypes);
        }

        public ResolveJob CreateFakeResolveJob(ExecutionMode executionMode, List<IssueType> issueTypes)
        {
            // Each fake resolver covers exactly one issue type, so a type listed twice yields two
            // fake resolvers.
            List<FakeScannerResolver> fakeScanners = new List<FakeScannerResolver>();
            foreach (var issueType in issueTypes)
            {
                fakeScanners.Add(new FakeScannerResolver(new[] { issueType }));
            }

            if (executionMode == ExecutionMode.Parallel)
                return new ParallelResolveJob(fakeScanners, issueTypes);
            else
                return new SequentialResolveJob(fakeScanners, issueTypes);
        }

        private IEnumerable<IIssueScannerResolver> FilterScannerResolvers(IEnumerable<IssueType> issueTypes)
        {
            // ToList evaluates the filter once, so the job gets a fixed set. A scanner with none
            // of the requested types is still kept when
            // ResolveEvenIfNothingWasReportedDueToLicense returns true.
            return _issueScanners
                .Where(s => s.SupportsAnyOf(issueTypes) || s.ResolveEvenIfNothingWasReportedDueToLicense())
                .ToList();
        }
    }
}
