/*
 * Creates scan and resolve jobs from an execution mode and a list of issue types. Resolve jobs
 * come in a regular variant and a fake variant that take the same parameters.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public interface IJobFactory
    {
        IScanJob CreateScanJob(ExecutionMode executionMode, List<IssueType> issueTypes);
        ResolveJob CreateResolveJob(ExecutionMode executionMode, List<IssueType> issueTypes);
        ResolveJob CreateFakeResolveJob(ExecutionMode executionMode, List<IssueType> issueTypes);
    }
}
