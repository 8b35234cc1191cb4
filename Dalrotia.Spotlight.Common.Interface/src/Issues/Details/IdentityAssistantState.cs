/*
 * Implicit values from 0: Subscribed is the default, LicensedBreached is 4.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    public enum IdentityAssistantState
    {
        Subscribed,
        UnsubscribedWithUnknownBreaches,
        UnsubscribedWithBreaches,
        EmailNotAvailable,
        LicensedBreached
    }
}
