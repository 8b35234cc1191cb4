/*
 * Caps how often the welcome-page activation stage may run, using a per-user showing counter read
 * from the active user's behavior settings; the condition holds while the count is below five.
 */
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    [ExportEx(typeof(IWelcomePageActivateShownTooFewTimesCondition))]
    internal class WelcomePageActivateShownTooFewTimesCondition : IWelcomePageActivateShownTooFewTimesCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public WelcomePageActivateShownTooFewTimesCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // With no active user the condition counts as met.
            return activeUser.Match(userSettings =>
                                    {
                                        // A missing count reads as 0, so at most five showings are
                                        // allowed in total.
                                        var welcomePageActivateShownCount = userSettings.Read(SettingsSections.Behavior, "WelcomePageActivateAvIsecShownCount", 0);

                                        // The comparison is strict: a stored count of 4 is met,
                                        // while 5 or more is not, and a negative stored count
                                        // would also pass.
                                        return welcomePageActivateShownCount < 5;
                                    },
                                    () => true);
        }
    }
}
