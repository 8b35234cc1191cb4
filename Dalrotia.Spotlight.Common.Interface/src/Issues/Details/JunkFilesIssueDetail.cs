using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A category of junk files found by the cleanup: how many files and their total size in bytes.
    /// </summary>
    [Serializable]
    public class JunkFilesIssueDetail : IssueDetail
    {
        public JunkFilesIssueDetail()
        {
        }

        public JunkFilesIssueDetail(string id, State state, string category, ulong count, ulong size)
            : base(id, state)
        {
            Category = category;
            Count = count;
            Size = size;
        }

        /// <summary>
        /// Translation key of the category.
        /// </summary>
        public string Category { get; set; }

        public ulong Count { get; set; }

        public ulong Size { get; set; }
    }
}
