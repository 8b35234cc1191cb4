/*
 * Derives totals from scan findings. Each public query filters the findings by issue type and sums
 * their Value fields. Counts are returned as they are, while junk files are reported either as
 * whole megabytes or as a localized size string. HasIssue separately treats a single finding as an
 * issue when it has a severity other than None and a nonzero value.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Localization;
using DryIocAttributes;
using ServiceStack.Text;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(IFindingsDataExtractor))]
    internal sealed class FindingsDataExtractor : IFindingsDataExtractor
    {
        /// <summary>
        /// This is 2^20 bytes; dividing by it means junk-file values are treated as byte counts.
        /// </summary>
        private const int OneMegabyte = 1048576;

        private readonly IFileSizeLocalizer _fileSizeLocalizer;

        public FindingsDataExtractor(IFileSizeLocalizer fileSizeLocalizer)
        {
            _fileSizeLocalizer = fileSizeLocalizer;
        }

        public ulong GetIssueTypeCount(IEnumerable<Finding> findings, IssueType type)
        {
            return GetMergedValueOfSameIssueTypeFindings(findings, type);
        }

        public ulong GetOutdatedAppsCount(IEnumerable<Finding> findings)
        {
            return GetMergedValueOfSameIssueTypeFindings(findings, IssueType.OutdatedSoftware);
        }

        public ulong GetJunkFilesSizeInMegabyte(IEnumerable<Finding> findings)
        {
            // Integer division truncates: 3,145,727 bytes gives 2, and any total below 1,048,576
            // gives 0.
            return GetMergedValueOfSameIssueTypeFindings(findings, IssueType.JunkFiles) / OneMegabyte;
        }

        public string GetJunkFilesSizeLocalized(IEnumerable<Finding> findings)
        {
            return _fileSizeLocalizer.ToLocalizedSize(GetMergedValueOfSameIssueTypeFindings(findings, IssueType.JunkFiles));
        }

        public bool HasIssue(Finding finding)
        {
            return finding.Severity != Severity.None && finding.Value != 0;
        }

        private static ulong GetMergedValueOfSameIssueTypeFindings(IEnumerable<Finding> findings, IssueType issueType)
        {
            var filteredFindings = findings.Where(f => f.IssueType == issueType).ToList();
            // Aggregate without a seed throws on an empty sequence, so the case where no finding
            // matches is handled here and yields 0.
            if (!filteredFindings.IsNullOrEmpty())
            {
                return filteredFindings
                    .Select(f => f.Value)
                    .Aggregate((a, b) => a + b);
            }

            return 0;
        }
    }
}
