/*
 * Wipes stored impression history for a fixed set of campaigns when the staging flow is reset.
 * Clear walks the list in order and asks the shared campaign history to drop each campaign's
 * impressions. The cleaner keeps no other state.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.FlowReset
{
    [ExportEx(typeof(ICampaignHistoryCleaner))]
    internal sealed class CampaignHistoryCleaner : ICampaignHistoryCleaner
    {
        private readonly ICampaignHistory _campaignHistory;

        /// <summary>
        /// These are the same keys that the stage, lifetime and URL provider classes read
        /// impression counts for.
        /// </summary>
        private readonly IEnumerable<string> _campaigns = new List<string>
        {
            "cascading_background_scan",
            "discount_2",
            "cascading_avpro",
            "trial_to_yearly"
        };

        public CampaignHistoryCleaner(ICampaignHistory campaignHistory)
        {
            _campaignHistory = campaignHistory;
        }

        public void Clear()
        {
            foreach (var campaign in _campaigns)
            {
                _campaignHistory.RemoveImpressions(campaign);
            }
        }
    }
}
