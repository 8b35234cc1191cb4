/*
 * Declares lookup of the active campaign for a trigger, which may be absent.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ICampaignProvider
    {
        Maybe<ICampaign> GetActiveCampaign(Trigger trigger);
    }
}
