using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class FindingExtensions
    {
        /// <summary>
        /// A finding is an issue when it counts something (Value above zero) at a severity above Ok.
        /// </summary>
        public static bool ContainsIssues(this IEnumerable<Finding> findings)
            => findings.Any(finding => finding.Severity != Severity.Ok && finding.Value != 0);

        public static bool HaveCriticalIssue(this IEnumerable<Finding> findings)
            => findings.Any(finding => finding.Severity == Severity.Critical && finding.Value != 0);

        /// <summary>
        /// The value found for one issue type: the sum over its findings, 0 when there is none.
        /// </summary>
        public static ulong GetValue(this IEnumerable<Finding> findings, IssueType issueType)
            => findings.Where(finding => finding.IssueType == issueType)
                .Aggregate(0UL, (sum, finding) => sum + finding.Value);
    }
}
