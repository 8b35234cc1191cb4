using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A browser that keeps saved passwords, and how many.
    /// </summary>
    [Serializable]
    public class PasswordManagerCredentialIssueDetail : IssueDetail
    {
        public PasswordManagerCredentialIssueDetail()
        {
        }

        public PasswordManagerCredentialIssueDetail(string id, State state, string browser, uint passwordCount)
            : base(id, state)
        {
            Browser = browser;
            PasswordCount = passwordCount;
        }

        /// <summary>
        /// Translation key of the browser.
        /// </summary>
        public string Browser { get; set; }

        public uint PasswordCount { get; set; }
    }
}
