namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    using Dalrotia.Spotlight.Common.Interface.Issues;

    /// <summary>
    /// Transfer form of an outdated-software issue detail: the icon as a PNG data URI.
    /// </summary>
    public sealed class OutdatedSoftwareUpdaterIssueDetail
    {
        public string Id { get; set; }

        public State State { get; set; }

        public string DisplayName { get; set; }

        public string Icon { get; set; }

        public string CurrentVersion { get; set; }

        public string NewVersion { get; set; }
    }
}
