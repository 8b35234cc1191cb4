/*
 * Builds a SmartScanStats summary of the latest smart scan in reply to a SmartScan message, and
 * the reply always has Result true. When the scanner has no results, a newly created stats object
 * is returned without HasScanResults being set. Otherwise details are fetched once for each
 * IssueType value, and totals across all types are added up during that fetch. The lists for each
 * type are kept so six Populate methods can work out category figures from them. Every category
 * except startup issues is assigned fresh, while startup issues are added to the existing value.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Core.Enums;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class SmartScanMessageHandler : IMessageHandler<SmartScanStats>
    {
        private readonly ISmartScanner _smartScanner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanMessageHandler>(Component.ServiceApplicationAll);

        public SmartScanMessageHandler(ISmartScanner smartScanner)
        {
            _smartScanner = smartScanner;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == SmartScanMessage.MessageId;
        }

        public MessageBase<SmartScanStats> Handle(MessageBase message)
        {
            var stats = GetSmartScanDetails();

            return new MessageBase<SmartScanStats>()
            {
                Result = true,
                Payload = stats
            };
        }

        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return Handle(message);
        }

        private SmartScanStats GetSmartScanDetails()
        {
            var statistics = new SmartScanStats();

            // With no scan results, GetDetails is never called and every figure keeps the value
            // that the SmartScanStats constructor gave it.
            if (!_smartScanner.HasScanResults)
            {
                _logger.Information("Smart scanner has no results");

                return statistics;
            }

            statistics.HasScanResults = true;

            // ToList forces the Select to run once, so GetDetails is called once per issue type
            // and the totals are added once. Without it, each GetIssues lookup would re-run the
            // lambda and inflate the counts.
            var issues = EnumValues
                .GetAll<IssueType>()
                .Select(type =>
                {
                    var details = _smartScanner.GetDetails(type);

                    // A null list adds nothing to the totals, but it is still stored, and
                    // GetIssues turns it into an empty sequence.
                    if (details != null)
                    {
                        // Totals cover every issue type, including types with no category below.
                        // An item in any state other than Detected or Resolved counts toward the
                        // total only, so 5 details with 3 Detected and 1 Resolved give total 5,
                        // detected 3 and resolved 1.
                        statistics.TotalIssuesCount += details.Count();   
                        statistics.DetectedIssuesCount += details.Count(x => x.State == State.Detected);
                        statistics.ResolvedIssuesCount += details.Count(x => x.State == State.Resolved);
                    }

                    return (type, details);
                })
                .ToList();

            PopulateMalware(statistics, GetIssues(issues, IssueType.Malware));
            PopulateJunkFiles(statistics, GetIssues(issues, IssueType.JunkFiles));
            PopulateOutdatedApps(statistics, GetIssues(issues, IssueType.OutdatedSoftware));
            PopulateRegistry(statistics, GetIssues(issues, IssueType.RegistryIssues));
            PopulateStartup(statistics, GetIssues(issues, IssueType.StartupIssues));
            PopulateWifi(statistics, GetIssues(issues, IssueType.UnsecureWifi));

            return statistics;
        }

        private void PopulateWifi(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            // True if at least one unsecure Wifi issue is still Detected; resolved ones are
            // ignored.
            smartScanStats.IsUnsecureWifiDetected = issues.Any(i => i.State == State.Detected);
            _logger.Debug("Unsecure Wifi : {Result} Count {Count}", smartScanStats.IsUnsecureWifiDetected, issues.Count());
        }

        private void PopulateMalware(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            // Only issues still in the Detected state count as unresolved malware.
            smartScanStats.UnresolvedMalwareCount = issues.Count(i => i.State == State.Detected);
            _logger.Debug("Malware detected {Detected} total {Total}", smartScanStats.UnresolvedMalwareCount,
                issues.Count());
        }

        private void PopulateJunkFiles(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            // OfType skips any detail that is not a JunkFilesIssueDetail, and the long cast makes
            // the sum use 64-bit arithmetic. Detected sizes of 300 and 700 plus a resolved 500
            // give 1000.
            smartScanStats.JunkFilesSize = issues
                .OfType<JunkFilesIssueDetail>()
                .Where(j => j.State == State.Detected)
                .Select(i => (long)i.Size)
                .Sum();
            _logger.Debug("Total Junk FIles issues {JunkIssuesCount} Size {Size}", issues.Count(), smartScanStats.JunkFilesSize);
        }

        private void PopulateOutdatedApps(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            smartScanStats.OutdatedAppsCount = issues.Count(i => i.State == State.Detected);
            _logger.Debug("Outdated Software Issues {Count} unresolved {Unresolved}",
                issues.Count(), smartScanStats.OutdatedAppsCount);
        }

        private void PopulateRegistry(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            // This sums each detected entry's Count rather than counting issues, so two detected
            // issues with Count 4 and 6 give 10.
            smartScanStats.RegistryIssuesCount = issues
                .OfType<RegistryEntriesIssueDetail>()
                .Where(r => r.State == State.Detected)
                .Select(i => (long)i.Count)
                .Sum();
            _logger.Debug("Total Registry issues {Count} Unresolved {UnresolvedCount}", issues.Count(), smartScanStats.RegistryIssuesCount);
        }

        private void PopulateStartup(SmartScanStats smartScanStats, IEnumerable<IIssueDetail> issues)
        {
            // += adds to the value the stats object already holds, unlike the plain assignments in
            // the other Populate methods.
            smartScanStats.StartupIssuesCount += issues.Count(x => x.State == State.Detected);
            _logger.Debug("Startup Issues {Count} unresolved {Unresolved}", issues.Count(), smartScanStats.StartupIssuesCount);
        }
        private IEnumerable<IIssueDetail> GetIssues(List<(IssueType, IEnumerable<IIssueDetail>)> issues, IssueType issueType)
        {
            // Returns the list from the first tuple with a matching type. A missing type or a null
            // list both give an empty sequence, so the Populate methods never receive null.
            var detail = issues
                .Where(x => x.Item1 == issueType)
                .Select(x => x.Item2)
                .FirstOrDefault();

            return detail ?? Enumerable.Empty<IIssueDetail>();
        }
    }
}
