using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A privacy tuning rule that the current system settings do not meet; the id is the rule id.
    /// </summary>
    [Serializable]
    public class PrivacySettingsIssueDetail : IssueDetail
    {
        public PrivacySettingsIssueDetail()
        {
        }

        public PrivacySettingsIssueDetail(string id, State state)
            : base(id, state)
        {
        }

        /// <summary>
        /// Translation key of the setting's title.
        /// </summary>
        public string SettingTitle { get; set; }

        /// <summary>
        /// Translation key of the setting's description.
        /// </summary>
        public string SettingDescription { get; set; }
    }
}
