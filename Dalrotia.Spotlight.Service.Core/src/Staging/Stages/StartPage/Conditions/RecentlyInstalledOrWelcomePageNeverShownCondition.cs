/*
 * Decides from the install age and the current user's settings whether the start page condition
 * holds. An unknown age gives false and an age of at most 30 days gives true. An older install
 * passes only if no welcome page show time is stored or there is no active user.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage.Conditions
{
    [Export(typeof(IRecentlyInstalledOrWelcomePageNeverShownCondition))]
    internal class RecentlyInstalledOrWelcomePageNeverShownCondition :
        IRecentlyInstalledOrWelcomePageNeverShownCondition
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        public RecentlyInstalledOrWelcomePageNeverShownCondition(ISettingsFactory settingsFactory,
            ISpotlightInstallationDate spotlightInstallationDate)
        {
            _settingsFactory = settingsFactory;
            _spotlightInstallationDate = spotlightInstallationDate;
        }

        public bool IsMet()
        {
            var elapsedTime = _spotlightInstallationDate.ElapsedTime;
            // ElapsedTime is optional; when it has no value, the method fails before it reads any
            // settings.
            if (!elapsedTime.TryGetValue(out var value))
            {
                return false;
            }

            // The boundary is inclusive: exactly 30 days elapsed still counts as recent, but 30
            // days and one second does not.
            if (value <= TimeSpan.FromDays(30.0))
            {
                return true;
            }

            var currentActiveUser = _settingsFactory.GetCurrentActiveUser();
            // Reached only for installs older than 30 days; any stored WelcomePageLastShown date
            // gives false.
            return currentActiveUser.Match(delegate(ISettings userSettings)
            {
                DateTime? welcomePageLastShown = userSettings.Read<DateTime?>(SettingsSections.Behavior,
                    "WelcomePageLastShown", null);
                return !welcomePageLastShown.HasValue;
            }, () => true);
        }
    }
}
