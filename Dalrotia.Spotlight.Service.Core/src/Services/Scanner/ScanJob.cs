/*
 * Base for scan jobs that collect findings and prerequisites from several scanners into
 * thread-safe bags and answer detail queries by asking each scanner that supports the requested
 * issue type.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    public abstract class ScanJob : Job
    {
        protected ScanJob(IEnumerable<IIssueScannerResolver> scanners, IEnumerable<IssueType> issueTypes)
            : base(scanners, issueTypes)
        {
            Findings = new ConcurrentBag<Finding>();
            Prerequisites = new ConcurrentBag<Prerequisite>();
        }

        public ConcurrentBag<Finding> Findings { get; }

        public ConcurrentBag<Prerequisite> Prerequisites { get; }

        public IEnumerable<IIssueDetail> GetFreeDetails(IssueType issueType)
        {
            // Details from every supporting scanner are concatenated lazily, and an issue type
            // that no scanner supports gives an empty sequence.
            return Scanners.Where(s => s.SupportedIssueTypes.Contains(issueType))
                           .SelectMany(scanner => scanner.GetFreeDetails(issueType));
        }

        public IEnumerable<IIssueDetail> GetDetails(IssueType issueType)
        {
            return Scanners.Where(s => s.SupportedIssueTypes.Contains(issueType))
                           .SelectMany(scanner => scanner.GetDetails(issueType));
        }

        protected void AddMissingFindings()
        {
            // Every job issue type without a finding gets a placeholder finding. With types A, B
            // and C and findings only for B, placeholders for A and C are added.
            IssueTypes
                .Where(scannedType => Findings.All(f => f.IssueType != scannedType))
                .Select(scannedType => new Finding(scannedType, 0, default(Severity), ulong.MaxValue))
                .ToList()
                .ForEach(f => Findings.Add(f));
        }
    }
}
