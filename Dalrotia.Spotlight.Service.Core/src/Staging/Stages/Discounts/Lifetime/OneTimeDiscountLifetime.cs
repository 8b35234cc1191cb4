/*
 * Shared lifetime for single-campaign offers. A campaign that was never shown is both met and
 * active. After it is shown, it stays met for the configured number of days and active for 7 days
 * after the last showing.
 */
using Dalrotia.Spotlight.Service.Core.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime
{
    internal abstract class OneTimeDiscountLifetime : ICondition, IStageLifetime
    {
        private readonly string _campaignName;
        private readonly int _daysOfActivity;
        private readonly ICampaignHistory _campaignHistory;

        protected OneTimeDiscountLifetime(
            string campaignName,
            int daysOfActivity,
            ICampaignHistory campaignHistory)
        {
            _campaignName = campaignName;
            _daysOfActivity = daysOfActivity;
            _campaignHistory = campaignHistory;
        }

        /// <summary>
        /// Example with a 30-day window: a campaign last shown 10 days ago is still met.
        /// </summary>
        public virtual bool IsMet() => WasNeverShown() || IsLastShownNoLaterThan(_daysOfActivity);

        /// <summary>
        /// The 7-day limit is fixed regardless of daysOfActivity, so with a 30-day window a showing
        /// 10 days ago is met but not active.
        /// </summary>
        public bool IsActive => WasNeverShown() || IsLastShownNoLaterThan(7);

        private bool WasNeverShown()
        {
            return _campaignHistory.GetImpressions(_campaignName) == 0;
        }

        private bool IsLastShownNoLaterThan(int daysAgo)
        {
            // A missing record falls back to default(bool), which is false.
            return _campaignHistory.GetRecord(_campaignName).WasLastShownWithinLast(daysAgo).ValueOrDefault();
        }
    }
}
