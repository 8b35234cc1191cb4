/*
 * Keeps the welcome-page activation stage open only within a window that starts at its first
 * showing. It reads the first-shown time from the active user's behavior settings and compares
 * that date with the clock's local current date. Before any showing is recorded, the window has
 * not started, so the condition holds.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    [ExportEx(typeof(IWelcomePageActivateShownRecently))]
    internal class WelcomePageActivateShownRecently : IWelcomePageActivateShownRecently
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IClock _clock;

        public WelcomePageActivateShownRecently(ISettingsFactory settingsFactory, IClock clock)
        {
            _settingsFactory = settingsFactory;
            _clock = clock;
        }

        /// <summary>
        /// Time of day is ignored: first shown at 23:00 on day 1 with now at 01:00 on day 32 is
        /// only 30 days and 2 hours elapsed, yet the date difference of 31 days makes the condition
        /// fail.
        /// </summary>
        public bool IsMet()
        {
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // With no active user, or no recorded first showing, the condition counts as met.
            return activeUser.Match(userSettings =>
                                    {
                                        var welcomePageActivateShown =
                                            userSettings.Read<DateTime?>(SettingsSections.Behavior, "WelcomePageActivateAvIsecFirstShown");

                                        if (welcomePageActivateShown.HasValue == false)
                                        {
                                            return true;
                                        }

                                        // Whole calendar days: first shown 30 days ago still
                                        // passes, 31 does not.
                                        return _clock.Now.Date - welcomePageActivateShown.Value.Date <= TimeSpan.FromDays(30);
                                    },
                                    () => true);
        }
    }
}
