/*
 * Answers whether a scanner-resolver handles any issue type from a given list.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.Interface.Extensions
{
    public static class IssueScannerResolverExtensions
    {
        public static bool SupportsAnyOf(this IIssueScannerResolver issueScannerResolver, IEnumerable<IssueType> issueTypes)
        {
            // Uses default equality for IssueType, and yields false when either sequence is empty.
            return issueTypes.Intersect(issueScannerResolver.SupportedIssueTypes).Any();
        }
    }
}
