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
    }
}
