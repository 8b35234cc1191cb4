/*
 * Offers the identity assistant notification page only when the notification has not been shown
 * yet, the welcome page has been shown, the product was not installed within the last 30 days, and
 * the eligibility service agrees. The conditions are checked in a fixed order, and the first
 * failing one becomes the logged reason, so the debug log names exactly one cause per call.
 */
using System;
using Serilog;
using Dalrotia.Functional;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    internal sealed class IdentityAssistantNotificationPageLogic : IStartPageVariantLogic
    {
        private readonly ISpotlightInstallationDate _installationDate;
        private readonly IIdentityAssistantNotificationEligibility _notificationEligibility;
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantNotificationPageLogic>();

        public IdentityAssistantNotificationPageLogic(ISpotlightInstallationDate installationDate, IIdentityAssistantNotificationEligibility notificationEligibility)
        {
            _installationDate = installationDate;
            _notificationEligibility = notificationEligibility;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            CheckResult checkResult = CheckConditions(userSettings);
            _logger.Debug("Identity Assistant Notification Conditions: {Result}", checkResult);

            if(checkResult != CheckResult.Allowed){
                return Maybe.None;
            }

            return StartPageType.IdentityAssistantNotification;
        }

        /// <summary>
        /// The order matters only for the logged reason. For example, a user who already saw the
        /// notification and installed 5 days ago logs AlreadyShown, not InstalledRecently.
        /// </summary>
        private CheckResult CheckConditions(ISettings userSettings)
        {
            if (WasNotificationShown(userSettings))
            {
                return CheckResult.AlreadyShown;
            }

            if (!WasWelcomePageShown(userSettings))
            {
                return CheckResult.NoWelcomePageShown;
            }

            if (WasInstalledRecently())
            {
                return CheckResult.InstalledRecently;
            }

            if (!_notificationEligibility.IsEligible)
            {
                return CheckResult.IsNotEligible;
            }

            return CheckResult.Allowed;
        }

        private static bool WasNotificationShown(ISettings userSettings)
        {
            return userSettings.Read<bool>(SettingsSections.Ui, "IdentityAssistantNotificationShown");
        }

        private static bool WasWelcomePageShown(ISettings userSettings)
        {
            // A missing timestamp reads as DateTime.MinValue, so any stored time counts as shown.
            return userSettings.Read(SettingsSections.Behavior,
                "WelcomePageLastShown", DateTime.MinValue) > DateTime.MinValue;
        }

        private bool WasInstalledRecently()
        {
            Maybe<TimeSpan> elapsedTime = _installationDate.ElapsedTime;
            // An unknown installation date maps to false, so it never blocks the page. For
            // example, 12 elapsed days gives true and the result InstalledRecently, while 30.0
            // days gives false.
            return elapsedTime.Select(x => x.TotalDays < 30).ValueOr(false);
        }

        /// <summary>
        /// Allowed is the only result that yields the page; the other values label the log entry.
        /// </summary>
        private enum CheckResult
        {
            Allowed,
            AlreadyShown,
            NoWelcomePageShown,
            InstalledRecently,
            IsNotEligible,
        }
    }
}
