/*
 * Declares per-campaign impression counts as unsigned integers, read by info or by name, with
 * increment, record lookup and removal.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    public interface ICampaignHistory
    {
        uint GetImpressions(CampaignInfo campaignInfo);

        uint GetImpressions(string campaignName);

        void IncrementImpressions(CampaignInfo campaignInfo);

        ICampaignRecord GetRecord(string campaignName);

        void RemoveImpressions(string campaignName);
    }
}
