/*
 * Decides whether the start page should be the secure-browser welcome page. GetStartPageType
 * collects license, feature-availability and installed-browser state from the injected services,
 * and combines it with ShouldShow's verdict. It returns the page only when none of these rules it
 * out. ShouldShow reads a display counter and a last-shown time from the user's Behavior settings.
 * It allows at most three showings, spaced 90 days apart, and none before installation is 90 days
 * old if the page was never shown.
 */
using Dalrotia.Spotlight.Common.Interface.Connect;
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.SecureBrowser.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    internal class WelcomePageDalrotiaSecureBrowserLogic : IStartPageVariantLogic
    {
        private readonly ISecureBrowserInstallerServiceBase _service;
        private readonly ILicenseServiceBase _licenseService;
        private readonly TimeSpan _recurringPageThreshold = TimeSpan.FromDays(90);
        private readonly int _showMaximalTimes = 3;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly IClock _clock;

        public WelcomePageDalrotiaSecureBrowserLogic(ISecureBrowserInstallerServiceBase service,
            ILicenseServiceBase licenseServiceHost,
            ISpotlightInstallationDate spotlightInstallationDate,
            IClock clock)
        {
            _service = service;
            _licenseService = licenseServiceHost;
            _spotlightInstallationDate = spotlightInstallationDate;
            _clock = clock;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            var licenseResponse = _licenseService.GetMainLicense();
            // The null-conditional chain with == true treats a missing response or license as not
            // pro.
            var isPro = licenseResponse?.License?.IsPro() == true;
            var shouldShow = ShouldShow(userSettings);
            var isAvailable = _service.IsFeatureAvailable().Data;
            var isOtherInstalled = _service.AreOtherSecureBrowsersInstalled().Data;
            var dalrotiaBrowserIsInstalled = _service.IsBrowserInstalled().Data;

            // DO NOT SHOW WELCOME PAGE IF ONE OF FOLLOWING CASES
            if (isPro || !isAvailable || !shouldShow || dalrotiaBrowserIsInstalled || isOtherInstalled)
                return Maybe.None;

            return StartPageType.WelcomePageDalrotiaSecureBrowser;
        }

        internal bool ShouldShow(ISettings userSettings)
        {
            var value = userSettings.Read(SettingsSections.Behavior, "WelcomePageDalrotiaSecureBrowserCounter", 0);
            // A counter of 3 or more blocks the page permanently; a counter of 2 still passes this
            // check.
            if (value >= _showMaximalTimes)
                return false;

            var lastShown = userSettings.Read(SettingsSections.Behavior, "WelcomePageDalrotiaSecureBrowserLastShown", DateTime.MinValue);
            // Never shown: wait until installation is at least 90 days old; an installation date
            // with no value yields false here and does not block.
            if (lastShown == DateTime.MinValue)
            {
                var elapsedTime = _spotlightInstallationDate.ElapsedTime;
                if (elapsedTime.Select(x => x < _recurringPageThreshold).ValueOr(false))
                    return false;
            }

            // Example: last shown at day 0 means the page is allowed again from day 90, since <=
            // counts exactly 90 days.
            return lastShown == DateTime.MinValue || lastShown.Add(_recurringPageThreshold) <= _clock.UtcNow;
        }
    }
}
