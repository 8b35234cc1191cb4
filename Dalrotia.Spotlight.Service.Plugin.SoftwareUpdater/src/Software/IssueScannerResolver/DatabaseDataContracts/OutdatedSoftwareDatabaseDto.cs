/*
 * Flat, settable storage form of an outdated-software issue detail, written and read by
 * IssueDetailConverter. The icon is kept as a raw byte array rather than an optional value.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver.DatabaseDataContracts
{
    public sealed class OutdatedSoftwareDatabaseDto : IIssueDetailDatabaseDto
    {
        public string Id { get; set; }

        public State State { get; set; }

        public string DisplayName { get; set; }

        public byte[] Icon { get; set; }

        public string CurrentVersion { get; set; }

        public string NewVersion { get; set; }

        public UpdateSeverity UpdateSeverity { get; set; }
    }
}
