/*
 * Holds while the current active user's welcome page show count stays below five, or when there is
 * no active user.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [Export(typeof(IWelcomePageShownTooFewTimesCondition))]
    internal class WelcomePageShownTooFewTimesCondition : IWelcomePageShownTooFewTimesCondition
    {
        private readonly ISettingsFactory _settingsFactory;

        public WelcomePageShownTooFewTimesCondition(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        public bool IsMet()
        {
            var currentActiveUser = _settingsFactory.GetCurrentActiveUser();
            // The count defaults to 0 when unset, so a fresh user passes; a stored count of 4
            // gives true, and a count of 5 or more gives false.
            return currentActiveUser.Match((ISettings userSettings) => userSettings.Read(SettingsSections.Behavior,
                    "WelcomePageShownCount", 0) < 5L,
                () => true);
        }
    }
}
