/*
 * Decides whether one campaign may still be shown by checking its configured time window against
 * the clock and its impression cap against the shared campaign history. Each call re-reads the
 * clock and the history, so the result can change between calls while the object itself stays
 * unchanged.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    internal class Campaign : ICampaign
    {
        private readonly IClock _clock;
        private readonly ICampaignHistory _campaignHistory;
        private readonly CampaignConfiguration _configuration;

        public Campaign(
            CampaignConfiguration campaignConfiguration,
            CampaignInfo campaignInfo,
            IClock clock,
            ICampaignHistory campaignHistory)
        {
            _configuration = campaignConfiguration;
            Info = campaignInfo;
            _clock = clock;
            _campaignHistory = campaignHistory;
        }

        public CampaignInfo Info { get; }

        public ScheduleType? ScheduleType => _configuration.ScheduleType;

        public bool IsActive()
        {
            // Active only when both checks pass; for example a cap of 3 with 3 recorded
            // impressions makes it inactive even inside the period.
            return !ExpressionLimitExceeded() && !IsExpired();
        }

        private bool IsExpired()
        {
            return !_configuration.Period.Contains(_clock.UtcNow);
        }

        private bool ExpressionLimitExceeded()
        {
            if (_configuration.MaxImpressions != null)
            {
                // The limit counts as reached once recorded impressions equal the cap, so a cap of
                // 0 means the campaign is never active.
                return _configuration.MaxImpressions <= _campaignHistory.GetImpressions(Info);
            }

            return false;
        }
    }
}
