/*
 * Holds campaign name strings as compile-time constants, so each name is spelled in one place. For
 * example, TrialToYearly is "trial_to_yearly".
 */
namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    static class CampaignNames
    {
        public const string TrialToYearly = "trial_to_yearly";
        public const string Discount2 = "discount_2";
        public const string AvPro = "cascading_avpro";
        public const string SpecialBackgroundScanNotification = "cascading_background_scan";
        public const string AvProBackgroundScanNotification = "background_scan_issues_detected_pro_users";
    }
}
