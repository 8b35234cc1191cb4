/*
 * Decides whether the AvPro background scan notification may be shown, requiring all three checks
 * to pass. The license must be present and be both Pro and AvPro. The feature set must contain the
 * "AvProBackgroundScanNotificationEnabled" entry, and the "background_scan_notification.avpro" key
 * must not be suppressed. The && chain short-circuits, so the feature set and suppression info are
 * consulted only after the license check succeeds.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;
using LicenseInformation = Dalrotia.Acp.Resources.ConnectClient.LicenseInformation;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(IShowAvProBackgroundScanNotificationCondition))]
    internal class ShowAvProBackgroundScanNotificationCondition : IShowAvProBackgroundScanNotificationCondition
    {
        private readonly IProductFeatureSet _featureSet;
        private readonly INotificationSuppressionInfo _suppressionInfo;

        public ShowAvProBackgroundScanNotificationCondition( IProductFeatureSet featureSet,
            INotificationSuppressionInfo suppressionInfo)
        {
            _featureSet = featureSet;
            _suppressionInfo = suppressionInfo;
        }

        public bool IsMet(Maybe<LicenseInformation> license)
        {
            // An empty license fails the first check, so without a license the condition is never
            // met.
            return license.HasValue(IsAvProLicense) && IsIpmFeatureEnabled() && IsScanNotificationAllowed();
        }

        private static bool IsAvProLicense(LicenseInformation license)
        {
            return license.IsPro() && license.IsAvPro();
        }

        private bool IsIpmFeatureEnabled()
        {
            return _featureSet.Contains("AvProBackgroundScanNotificationEnabled") == true;
        }

        private bool IsScanNotificationAllowed()
        {
            return !_suppressionInfo.IsSuppressed("background_scan_notification.avpro");
        }
    }
}
