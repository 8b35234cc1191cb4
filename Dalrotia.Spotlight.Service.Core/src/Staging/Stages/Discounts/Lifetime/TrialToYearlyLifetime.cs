/*
 * Lifetime for the trial-to-yearly offer, which may be shown twice. With fewer than two
 * impressions it is both met and active. From the second impression on, it stays met for 15 days
 * and active for 7 days after the last showing.
 */
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime
{
    [ExportEx(typeof(ITrialToYearlyLifetimeCondition))]
    [ExportEx(typeof(ITrialToYearlyLifetime))]
    internal class TrialToYearlyLifetime : ITrialToYearlyLifetime, ITrialToYearlyLifetimeCondition
    {
        private const string TrialToYearly = "trial_to_yearly";
        private readonly ICampaignHistory _campaignHistory;

        public TrialToYearlyLifetime(ICampaignHistory campaignHistory)
        {
            _campaignHistory = campaignHistory;
        }

        public bool IsMet()
        {
            return WasShownLessThanTwoTimes() || IsLastShownWithinLast(15);
        }

        /// <summary>
        /// Example: two impressions, the last one 10 days ago, is met (within 15 days) but not
        /// active (over 7 days). A missing record counts as false.
        /// </summary>
        public bool IsActive => WasShownLessThanTwoTimes() || IsLastShownWithinLast(7);

        private bool WasShownLessThanTwoTimes()
        {
            return _campaignHistory.GetImpressions(TrialToYearly) < 2;
        }

        private bool IsLastShownWithinLast(int daysAgo)
        {
            return _campaignHistory.GetRecord(TrialToYearly).WasLastShownWithinLast(daysAgo).ValueOrDefault();
        }
    }
}
