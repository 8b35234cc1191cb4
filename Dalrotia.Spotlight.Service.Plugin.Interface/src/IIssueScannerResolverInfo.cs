/*
 * Declares per-issue-type lookups of all details and of free details, plus a flag about resolving
 * despite license-limited reporting.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Plugin.Interface
{
    public interface IIssueScannerResolverInfo
    {
        IEnumerable<IIssueDetail> GetDetails(IssueType issueType);

        IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType);

        bool ResolveEvenIfNothingWasReportedDueToLicense();
    }
}
