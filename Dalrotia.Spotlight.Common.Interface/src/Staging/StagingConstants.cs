/*
 * Holds a cap of 5 welcome page showings and the StagingOperation enum. In that enum, nine base
 * operations take the values 0 to 8, and every later name aliases one of them.
 */
namespace Dalrotia.Spotlight.Common.Interface.Staging
{
    public static class StagingConstants
    {
        public const uint MaxWelcomePageShownCount = 5;
    }

    public enum StagingOperation
    {
        StartPage,
        ReengagementPage,
        TrialToYearly,
        DiscountTwo,
        UpsellToAvPro,
        AvProUrlConversion,
        SpecialBackgroundScanNotification,
        MigratedProUserActivationPage,
        UpdateNotification,

        // Names the stages and their callers use for the operations above.
        Idle = StartPage,
        /// <summary>
        /// Aliases share their underlying value, so Idle, AvIsecResultsAfterInstallation and
        /// StartPage all equal 0, and ToString on 0 may return any of those names.
        /// </summary>
        AvIsecResultsAfterInstallation = StartPage,
        OpenUIPage = ReengagementPage,
        TrialToYearlyOperation = TrialToYearly,
        ShowTrialToYearlyCampaign = TrialToYearly,
        DiscountTwoOperation = DiscountTwo,
        ShowDiscount2Campaign = DiscountTwo,
        UpsellToAvProOperation = UpsellToAvPro,
        ShowAvProCampaign = UpsellToAvPro,
        UpsellToAvProLaunchOperation = AvProUrlConversion,
        StagingOperationSetupReport = AvProUrlConversion,
        SpecialBackgroundScanNotificationOperation = SpecialBackgroundScanNotification,
        Activate = MigratedProUserActivationPage,
        Notify = UpdateNotification
    }
}
