/*
 * Decides whether the start page should be the light-mode notification. Conditions are checked in
 * a fixed order: scheme already bright, notification already shown, installed under 60 days,
 * promotion period over. The first match decides the result, and the page type is returned only
 * when none match. Every result is logged at debug level. The result is sent to telemetry only on
 * the first evaluation, guarded by a flag stored in the user settings.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.UpdateNotification
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    public class LightModeNotificationPageLogic : IStartPageVariantLogic
    {
        private enum CheckResult
        {
            Allowed,
            AlreadyLight,
            AlreadyShown,
            InstalledRecently,
            PromoTimeElapsed,
            ControlGroup
        }

        private readonly ITelemetryServiceBase _telemetryService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LightModeNotificationPageLogic>();
        private readonly ISpotlightInstallationDate _installationDate;
        private readonly IClock _clock;

        public LightModeNotificationPageLogic(ITelemetryServiceBase telemetryService, ISpotlightInstallationDate installationDate, 
            IClock clock)
        {
            _telemetryService = telemetryService;
            _installationDate = installationDate;
            _clock = clock;
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            if (!AreConditionsMet(userSettings))
            {
                return Maybe.None;
            }

            return StartPageType.LightModeNotification;
        }

        private bool AreConditionsMet(ISettings userSettings)
        {
            var result = CheckConditions(userSettings);
            _logger.Debug("LightModeNotificationConditions: {Result}", result);
            ReportCheckResult(userSettings, result);
            return result == CheckResult.Allowed;
        }

        private CheckResult CheckConditions(ISettings userSettings)
        {
            if (IsAlreadyLight(userSettings))
            {
                // Marking the notification as shown means a user who later switches back to dark
                // still gets AlreadyShown instead of the page.
                userSettings.Write(SettingsSections.UserInterface, "LightModeNotificationShown", true);
                return CheckResult.AlreadyLight;
            }

            if (IsNotificationShown(userSettings))
            {
                return CheckResult.AlreadyShown;
            }

            if (IsInstalledRecently())
            {
                return CheckResult.InstalledRecently;
            }
            
            if (IsPromoTimeElapsed())
            {
                return CheckResult.PromoTimeElapsed;
            }

            return CheckResult.Allowed;
        }

        private bool IsNotificationShown(ISettings userSettings)
        {
            return userSettings.Read(SettingsSections.UserInterface, "LightModeNotificationShown", false);
        }

        private bool IsAlreadyLight(ISettings userSettings)
        {
            // A missing ColorScheme defaults to the dark name, so an absent setting counts as not
            // light; the comparison ignores case.
            var colorScheme = userSettings.Read(SettingsSections.UserInterface, "ColorScheme",
                Common.ProductLabel.Base.ColorScheme.Dark.ToString());
            return colorScheme.Equals(Common.ProductLabel.Base.ColorScheme.Bright.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        private bool IsInstalledRecently()
        {
            // An unknown installation date becomes zero elapsed time and so counts as recent; Days
            // truncates, so 59 days and 23 hours is still recent.
            return _installationDate.ElapsedTime.ValueOr(TimeSpan.Zero).Days < 60;
        }

        private bool IsPromoTimeElapsed()
        {
            var promoDate = new DateTime(2022, 2, 28);
            // Once the clock's UTC time passes the fixed promotion date, the page is no longer
            // offered.
            return _clock.UtcNow > promoDate;
        }

        private void ReportCheckResult(ISettings userSettings, CheckResult result)
        {
            // The Checked flag limits telemetry to the first evaluation's result; later results
            // are only logged.
            if (userSettings.Read(SettingsSections.UserInterface, "LightModeNotificationChecked", false))
            {
                return;
            }   

            _telemetryService.LightModeConditionsCheck(new TelemetryLightModeConditionsCheckArgs() { Result = result.ToString() });
            userSettings.Write(SettingsSections.UserInterface, "LightModeNotificationChecked", true);
        }
    }
}
