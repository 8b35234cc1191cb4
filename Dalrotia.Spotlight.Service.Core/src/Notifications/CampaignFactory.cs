/*
 * Builds campaigns that share the factory's injected clock and campaign history, so callers supply
 * only each campaign's configuration and identity.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(ICampaignFactory))]
    internal class CampaignFactory : ICampaignFactory
    {
        private readonly IClock _clock;
        private readonly ICampaignHistory _campaignHistory;

        public CampaignFactory(IClock clock, ICampaignHistory campaignHistory)
        {
            _clock = clock;
            _campaignHistory = campaignHistory;
        }

        public ICampaign Create(CampaignConfiguration campaignConfiguration, CampaignInfo campaignInfo)
        {
            // Each call returns a new Campaign; nothing is cached or reused.
            return new Campaign(campaignConfiguration, campaignInfo, _clock, _campaignHistory);
        }
    }
}
