using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A category of browser cookies (one browser or tracker group) and how many were found.
    /// </summary>
    [Serializable]
    public class BrowserCookiesDetail : IssueDetail
    {
        public BrowserCookiesDetail()
        {
        }

        public BrowserCookiesDetail(string id, State state, string category, ulong count)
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
