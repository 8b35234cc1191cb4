/*
 * Declares retrieval of a read-only collection of campaigns for a trigger.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ISpecificCampaignProvider
    {
        IReadOnlyCollection<ICampaign> GetCampaigns(Trigger trigger);
    }
}
