/*
 * Declares building an ICampaign from a campaign configuration and campaign info.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ICampaignFactory
    {
        ICampaign Create(CampaignConfiguration campaignConfiguration, CampaignInfo campaignInfo);
    }
}
