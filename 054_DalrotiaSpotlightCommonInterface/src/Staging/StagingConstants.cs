namespace Dalrotia.Spotlight.Common.Interface.Staging
{
    public static class StagingConstants
    {
        /// <summary>
        /// Cap on how many times the welcome page is shown.
        /// </summary>
        public const uint MaxWelcomePageShownCount = 5;
    }

    /// <summary>
    /// Kinds of staged messages and pages that may be shown to the user.
    /// </summary>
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
        UpdateNotification
    }
}
