using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// An installed program with a newer version available.
    /// </summary>
    [Serializable]
    public class OutdatedSoftwareIssueDetail : IssueDetail
    {
        public OutdatedSoftwareIssueDetail()
        {
        }

        public OutdatedSoftwareIssueDetail(string id, State state, string displayName, Maybe<byte[]> icon, string currentVersion,
            string newVersion, UpdateSeverity updateSeverity)
            : base(id, state)
        {
            DisplayName = displayName;
            Icon = icon;
            CurrentVersion = currentVersion;
            NewVersion = newVersion;
            UpdateSeverity = updateSeverity;
        }

        public string DisplayName { get; set; }

        /// <summary>
        /// The program's icon as PNG bytes, None when it has none.
        /// </summary>
        public Maybe<byte[]> Icon { get; set; }

        public string CurrentVersion { get; set; }

        public string NewVersion { get; set; }

        public UpdateSeverity UpdateSeverity { get; set; }
    }
}
