/*
 * Decides how long the special background-scan notification stage stays available, based on
 * whether the "cascading_background_scan" campaign has been shown and how long the stage has
 * existed. The same class serves as the stage's lifetime and as one of its entry conditions.
 * Before any impression it is active, and it is met for up to 15 days from the stage's first
 * recorded occurrence. After an impression it is inactive, and it is met only while the last
 * showing is within 7 days.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    [ExportEx(typeof(ISpecialBackgroundScanNotificationLifetime))]
    [ExportEx(typeof(ISpecialBackgroundScanNotificationLifetimeCondition))]
    internal sealed class SpecialBackgroundScanNotificationLifetime : ISpecialBackgroundScanNotificationLifetime, ISpecialBackgroundScanNotificationLifetimeCondition
    {
        private readonly ICampaignHistory _campaignHistory;
        private readonly IStoredStageInfoProvider _stageInfoProvider;
        private readonly IClock _clock;

        public SpecialBackgroundScanNotificationLifetime(
            ICampaignHistory campaignHistory,
            IStoredStageInfoProvider stageInfoProvider,
            IClock clock)
        {
            _campaignHistory = campaignHistory;
            _stageInfoProvider = stageInfoProvider;
            _clock = clock;
        }

        public bool IsActive => WasNeverShown();

        public bool IsMet()
        {
            // Example: never shown and first entered 10 days ago gives 10 <= 15, so it is met;
            // shown once, 9 days ago, gives false.
            return !WasNeverShown() ? WasShownWithinLast7Days() : NotMoreThan15DaysInStage();
        }

        private bool WasShownWithinLast7Days()
        {
            // If the campaign has no record, the result is false.
            return _campaignHistory.GetRecord("cascading_background_scan").WasLastShownWithinLast(7).ValueOr(false);
        }

        private bool NotMoreThan15DaysInStage()
        {
            var maybeFirstOccurrence = _stageInfoProvider.GetFirstOccurrence("SpecialBackgroundScanNotificationStage");
            // With no stored first occurrence the stage counts as fresh and the condition holds.
            // TotalDays is fractional, so 15.5 days fails.
            return maybeFirstOccurrence.Match(firstOccurrence => _clock.UtcNow.Subtract(firstOccurrence).TotalDays <= 15, () => true);
        }

        private bool WasNeverShown()
        {
            return _campaignHistory.GetImpressions("cascading_background_scan") == 0;
        }
    }
}
