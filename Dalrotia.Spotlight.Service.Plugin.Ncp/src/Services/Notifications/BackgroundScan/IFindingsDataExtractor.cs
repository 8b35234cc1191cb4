/*
 * Declares summaries over scan findings: unsigned counts per issue type and of outdated apps, junk
 * size in megabytes or as localized text, and a per-finding issue check.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    internal interface IFindingsDataExtractor
    {
        ulong GetIssueTypeCount(IEnumerable<Finding> findings, IssueType type);

        ulong GetOutdatedAppsCount(IEnumerable<Finding> findings);

        ulong GetJunkFilesSizeInMegabyte(IEnumerable<Finding> findings);

        string GetJunkFilesSizeLocalized(IEnumerable<Finding> findings);

        bool HasIssue(Finding finding);
    }
}
