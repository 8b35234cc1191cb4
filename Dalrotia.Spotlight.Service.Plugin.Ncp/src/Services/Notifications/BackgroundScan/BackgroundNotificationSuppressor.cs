/*
 * Decides whether the notification for a finished background scan is held back. It is suppressed
 * in any of these cases: no finding carries an issue, Spotlight was installed within the last 14
 * days, the user resolved recommendations within the last 14 days, the license rule rejects it, or
 * the bundle is the software updater bundle. The checks are joined with short-circuit ORs, so each
 * later check runs only when every earlier one found no reason to suppress.
 */
using System;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using LicenseType = Dalrotia.Acp.Resources.ConnectServices.LicenseType;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    [ExportEx(typeof(IBackgroundNotificationSuppressor))]
    internal class BackgroundNotificationSuppressor : IBackgroundNotificationSuppressor
    {
        private readonly IGlobalSettings _settings;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly IBundleVerifier _bundleVerifier;
        private readonly IFindingsDataExtractor _findingsDataExtractor;
        private readonly IClock _clock;
        private readonly ILicenseProvider _licenseProvider;
        private readonly IShowAvProBackgroundScanNotificationCondition _showAvProCondition;
        /// <summary>
        /// Shared 14-day window for both the installation check and the last-resolve check.
        /// </summary>
        private readonly TimeSpan _timeFrame = TimeSpan.FromDays(14);

        public BackgroundNotificationSuppressor(IGlobalSettings settings, ISpotlightInstallationDate spotlightInstallationDate, IClock clock,
            ILicenseProvider licenseProvider, IShowAvProBackgroundScanNotificationCondition showAvProCondition, IBundleVerifier bundleVerifier,
            IFindingsDataExtractor findingsDataExtractor)
        {
            _settings = settings;
            _spotlightInstallationDate = spotlightInstallationDate;
            _clock = clock;
            _licenseProvider = licenseProvider;
            _showAvProCondition = showAvProCondition;
            _bundleVerifier = bundleVerifier;
            _findingsDataExtractor = findingsDataExtractor;
        }

        public bool WillNotificationBeSuppressed(BackgroundScanFinishedEventArgs args)
        {
            // An empty Findings sequence makes Any false, so a scan with no findings is always
            // suppressed. The settings read and the license lookup run only when at least one
            // finding has an issue.
            return !args.Findings.Any(_findingsDataExtractor.HasIssue) ||
                   WasInstalledRecently() || WereIssuesResolvedRecently() || IsNotAllowedForCurrentLicense() ||
                   _bundleVerifier.IsSoftwareUpdaterBundle();
        }

        private bool WasInstalledRecently()
        {
            // If the elapsed time is unknown, TimeSpan.MinValue is used; it is below 14 days, so
            // an unknown installation date counts as recent and suppresses. For example, 3 days
            // elapsed gives true.
            return _spotlightInstallationDate.ElapsedTime.ValueOr(TimeSpan.MinValue) < _timeFrame;
        }

        private bool WereIssuesResolvedRecently()
        {
            // A missing LastResolve entry yields false. For example, a resolve 20 days ago gives
            // 20 days < 14 days, which is false.
            return _settings.Read<DateTime>(SettingsSections.UserRecommendations, "LastResolve")
                .Select(lastResolveTime => _clock.Now - lastResolveTime < _timeFrame)
                .ValueOr(false);
        }

        private bool IsNotAllowedForCurrentLicense()
        {
            var license = _licenseProvider.GetMainLicense();
            // Suppresses only when the AvPro show condition fails and the license is not treated
            // as free.
            return !_showAvProCondition.IsMet(license) && IsNotFreeLicense(license);
        }

        private static bool IsNotFreeLicense(Maybe<Acp.Resources.ConnectClient.LicenseInformation> maybeLicense)
        {
            // A license whose Type is LicenseType.Unknown counts as free here, and that makes this
            // method return false.
            return !maybeLicense.HasValue(license => license.Type == LicenseType.Unknown);
        }
    }
}
