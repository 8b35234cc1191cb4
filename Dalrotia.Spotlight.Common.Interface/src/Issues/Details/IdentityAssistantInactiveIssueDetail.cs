using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// The identity assistant's breach monitoring for the user's e-mail address.
    /// </summary>
    [Serializable]
    public class IdentityAssistantInactiveIssueDetail : IssueDetail
    {
        public IdentityAssistantInactiveIssueDetail()
        {
        }

        public IdentityAssistantInactiveIssueDetail(string id, State state, IdentityAssistantState identityAssistantState, string email,
            EmailSource emailSource, int? breachesCount)
            : base(id, state)
        {
            IdentityAssistantState = identityAssistantState;
            Email = email;
            EmailSource = emailSource;
            BreachesCount = breachesCount;
        }

        public IdentityAssistantState IdentityAssistantState { get; set; }

        public string Email { get; set; }

        public EmailSource EmailSource { get; set; }

        /// <summary>
        /// Null when the number of breaches is not known.
        /// </summary>
        public int? BreachesCount { get; set; }

        /// <summary>
        /// Translation key of the description shown with the detail; it names the scanned email
        /// when there is one.
        /// </summary>
        public string IdentityAssistantDescription => string.IsNullOrEmpty(Email)
            ? "IdentityAssistantIssueDetailDescriptionNoEmail"
            : "IdentityAssistantIssueDetailDescriptionEmail";

        /// <summary>
        /// Translation key of the call to action shown with the detail.
        /// </summary>
        public string IdentityAssistantCtaDescription => "IdentityAssistantIssueDetailCTADescription";

        /// <summary>
        /// Copies the state, the e-mail source and the breaches into the smart scan statistics.
        /// </summary>
        public void FillStatistics(DetailedScanStatistics statistics)
        {
            statistics.IdentityAssistantState = IdentityAssistantState.ToString();
            statistics.IdentityAssistantScanEmailSource = EmailSource.ToString();
            statistics.IdentityAssistantBreachAmount = BreachesCount;
            statistics.IdentityAssistantBreachFound = BreachesCount.HasValue ? BreachesCount > 0 : (bool?)null;
        }
    }
}
