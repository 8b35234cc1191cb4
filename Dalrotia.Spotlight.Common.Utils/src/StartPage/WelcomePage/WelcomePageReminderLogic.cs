/*
 * Offers the reminder welcome page when staging permits the reengagement operation and the welcome
 * page was either never shown or last shown more than 24 hours ago.
 */
using Dalrotia.Functional;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    public class WelcomePageReminderLogic : IStartPageVariantLogic
    {
        private readonly IClock _clock;
        private readonly IStagingServiceBase _stagingService;

        public WelcomePageReminderLogic(IClock clock, IStagingServiceBase stagingService)
        {
            _clock = clock;
            _stagingService = stagingService;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            // Staging is checked first, so without permission the timestamp is not read.
            if (!_stagingService.CanRun(new StagingCanRunArgs(){Operation = StagingOperation.ReengagementPage}).CanRun)
            {
                return Maybe<StartPageType>.None;
            }

            return WasLastShownMoreThan24HoursAgo(userSettings)
                ? StartPageType.WelcomePageReminder
                : Maybe<StartPageType>.None;

        }

        private bool WasLastShownMoreThan24HoursAgo(ISettings userSettings)
        {
            DateTime? lastShownTime = userSettings.Read<DateTime?>(SettingsSections.Behavior, "WelcomePageLastShown");
            // A missing timestamp counts as overdue. For example, a showing 30 h ago gives 30 h >
            // 24 h, so the reminder is offered; exactly 24 h is not enough because the comparison
            // is strict.
            return lastShownTime == null || _clock.Now - (DateTime)lastShownTime > TimeSpan.FromHours(24);
        }
    }
}
