using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A program that starts with Windows, how it starts now and how it would start once optimized.
    /// </summary>
    [Serializable]
    public class StartupEntriesIssueDetail : IssueDetail
    {
        public StartupEntriesIssueDetail()
        {
        }

        public StartupEntriesIssueDetail(string id, State state, string name, StartupEntryStartMode currentStartMode, StartupEntryStartMode newStartMode, StartupEntryStartKind kind, string icon)
            : base(id, state)
        {
            Name = name;
            CurrentStartMode = currentStartMode;
            NewStartMode = newStartMode;
            Kind = kind;
            Icon = icon;
        }

        public string Name { get; set; }

        public StartupEntryStartMode CurrentStartMode { get; set; }

        public StartupEntryStartMode NewStartMode { get; set; }

        public StartupEntryStartKind Kind { get; set; }

        /// <summary>
        /// The entry's icon as a base64 PNG; empty when it has none.
        /// </summary>
        public string Icon { get; set; }
    }
}
