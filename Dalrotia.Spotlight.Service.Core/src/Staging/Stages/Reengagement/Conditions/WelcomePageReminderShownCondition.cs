/*
 * Condition that holds while the welcome-page reminder may still be shown. It is based on two
 * values in the current active user's Behavior settings section: how often the reminder was shown
 * and when it was first shown.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    [ExportEx(typeof(IWelcomePageReminderShownCondition))]
    internal sealed class WelcomePageReminderShownCondition : IWelcomePageReminderShownCondition
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IClock _clock;

        public WelcomePageReminderShownCondition(ISettingsFactory settingsFactory, IClock clock)
        {
            _settingsFactory = settingsFactory;
            _clock = clock;
        }

        public bool IsMet()
        {
            var maybeSettings = _settingsFactory.GetCurrentActiveUser();
            // With no active user settings the condition holds. Otherwise it requires both fewer
            // than 3 showings and a first showing less than 30 days ago.
            return maybeSettings.Match(
                settings => GetShownCount(settings) < 3 && IsFirstShownWithin30Days(settings), 
                () => true);
        }

        private static int GetShownCount(ISettings settings)
        {
            // A missing count reads as 0, so a user who has never seen the reminder passes this
            // part.
            return settings.Read(SettingsSections.Behavior, "WelcomePageReminderShownCount", 0);
        }

        private bool IsFirstShownWithin30Days(ISettings settings)
        {
            var maybeFirstShown = settings.Read<DateTime?>(
                SettingsSections.Behavior, 
                "WelcomePageReminderFirstShown",
                null);

            // If the reminder was never shown, the time window counts as not yet started, so this
            // part passes.
            if (maybeFirstShown == null)
                return true;

            // Whole local calendar days are compared, ignoring the time of day. For example, first
            // shown on day 1 at 23:00 with now being day 31 at 01:00 gives 30 days, so the check
            // fails.
            var now = _clock.Now.Date;
            var firstShownDate = maybeFirstShown.Value.Date;
            var daysSinceFirstShown = now.Subtract(firstShownDate).Days;

            return daysSinceFirstShown < 30;
        }
    }
}
