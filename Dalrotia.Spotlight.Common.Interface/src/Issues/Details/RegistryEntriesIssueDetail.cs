using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A category of invalid registry entries and how many were found.
    /// </summary>
    [Serializable]
    public class RegistryEntriesIssueDetail : IssueDetail
    {
        public RegistryEntriesIssueDetail()
        {
        }

        public RegistryEntriesIssueDetail(string id, State state, string category, ulong count)
            : base(id, state)
        {
            Category = category;
            Count = count;
        }

        /// <summary>
        /// Translation key of the category.
        /// </summary>
        public string Category { get; set; }

        public ulong Count { get; set; }
    }
}
