/*
 * Holds a scan's outcome: the identity-assistant state, the email and its source, and a breach
 * count that stays null unless given, as the scanner does only on its not-subscribed path.
 */
using Dalrotia.Spotlight.Common.Interface.Issues.Details;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    public class ScanResult
    {
        public ScanResult(IdentityAssistantState state, string email, EmailSource emailSource, int? breachesCount = null)
        {
            State = state;
            EmailSource = emailSource;
            Email = email;
            BreachesCount = breachesCount;
        }

        public IdentityAssistantState State { get; set; }
        public int? BreachesCount { get; set; }
        public string Email { get; set; }
        public EmailSource EmailSource { get; set; }
    }
}
