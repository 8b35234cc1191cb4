/*
 * Exposes one eligibility flag for the identity assistant notification.
 */
namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    public interface IIdentityAssistantNotificationEligibility
    {
        bool IsEligible { get; }
    }
}
