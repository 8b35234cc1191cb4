/*
 * Stores the background scan's finish time and findings in the global settings, in the
 * BackgroundScan section under the keys "FinishedTime" and "Results". The class implements both
 * the storage and the provider interface: the scanner writes through one, and the executor reads
 * the timestamp through the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Scanner
{
    [ExportEx(typeof(IBackgroundScanResultStorage))]
    [ExportEx(typeof(IBackgroundScanResultProvider))]
    internal class BackgroundScanResultStorage : IBackgroundScanResultStorage, IBackgroundScanResultProvider
    {
        private readonly IGlobalSettings _settings;

        public BackgroundScanResultStorage(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public void Persist(DateTime timestampUtc, IEnumerable<Finding> findings)
        {
            // The timestamp is written first and the findings second, as two separate settings
            // writes.
            _settings.Write(SettingsSections.BackgroundScan, "FinishedTime", timestampUtc);
            PersistFindings(findings);
        }

        public void Cleanup(IReadOnlyCollection<IssueType> allowedIssueTypes)
        {
            // When no findings are stored nothing is written; otherwise the findings are filtered
            // and written back. For example, stored JunkFiles and Malware findings with only
            // JunkFiles allowed leave just the JunkFiles finding.
            GetFindings()
                .Select(findings => findings.Where(f => allowedIssueTypes.Contains(f.IssueType)))
                .MatchSome(PersistFindings);
        }

        public void ClearFindings()
        {
            // Only the findings are removed and FinishedTime is kept, so the executor's one-day
            // gate still applies after a clear.
            _settings.Delete(SettingsSections.BackgroundScan, "Results");
        }

        public Maybe<DateTime> GetTimestampUtc()
        {
            return _settings.Read<DateTime>(SettingsSections.BackgroundScan, "FinishedTime");
        }

        public Maybe<IEnumerable<Finding>> GetFindings()
        {
            return _settings.Read<IEnumerable<Finding>>(SettingsSections.BackgroundScan,
                "Results");
        }

        private void PersistFindings(IEnumerable<Finding> updated)
        {
            _settings.Write(SettingsSections.BackgroundScan, "Results",
                updated);
        }
    }
}
