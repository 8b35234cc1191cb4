/*
 * Chooses between the firewall welcome page, the bundle-specific welcome pages and the
 * after-install reminder. The firewall check runs first and bypasses the staging gate; every other
 * outcome needs staging to permit the start page operation. The branch then depends on whether an
 * "AfterInstallPageShown" timestamp exists. Without it, a page matching the installed bundle is
 * offered. With it, only software updater bundles get their page, VPN and speedup bundles get
 * none, and other bundles get the reminder.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Feature;
using DryIocAttributes;

using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Common.Utils.Bundle;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Common.Utils.StartPage.WelcomePage
{
    [ExportEx(typeof(IStartPageVariantLogic))]
    public class WelcomePageLogic : IStartPageVariantLogic
    {
        private readonly IStagingServiceBase _stagingService;
        private readonly IBundleVerifier _bundleVerifier;
        private readonly IWelcomePageFirewallLogic _firewallWelcomePageLogic;
        /// <summary>
        /// Lazy, so the trade compliance status for VPN connect is requested only the first time a
        /// VPN bundle reaches that check. The property's current value is still read on each call.
        /// </summary>
        private readonly Lazy<IReactiveProperty<TradeComplianceStatus>> _tradeComplianceStatus;

        public WelcomePageLogic(
            IStagingServiceBase stagingService,
            IBundleVerifier bundleVerifier,
            IFeatureTradeComplianceStatusProvider tradeCompliance,
            IWelcomePageFirewallLogic firewallWelcomePageLogic)
        {
            _stagingService = stagingService;
            _bundleVerifier = bundleVerifier;
            _firewallWelcomePageLogic = firewallWelcomePageLogic;
            _tradeComplianceStatus = new Lazy<IReactiveProperty<TradeComplianceStatus>>(() =>
                tradeCompliance.GetStatus(VpnFeature.Connect));
        }

        public Maybe<StartPageType> GetStartPageType(ISettings userSettings)
        {
            if (_firewallWelcomePageLogic.ShouldShowWelcomePage(userSettings))
            {
                return StartPageType.WelcomePageFirewall;
            }
            if (!_stagingService.CanRun(new StagingCanRunArgs(){Operation = StagingOperation.StartPage}).CanRun)
            {
                return Maybe<StartPageType>.None;
            }

            return IsMigratedUser(userSettings) ? GetBundleSpecificWelcomePage() : GetStartPageTypeBasedOnBundle();
        }

        private static bool IsMigratedUser(ISettings userSettings)
        {
            // True exactly when no after-install timestamp is stored.
            return !WasAfterInstallPageShownBefore(userSettings);
        }
        /// <summary>
        /// Bundle checks run in priority order (software updater, then speedup, then VPN), so a
        /// bundle that answers to several kinds gets the first match.
        /// </summary>
        private Maybe<StartPageType> GetBundleSpecificWelcomePage()
        {
            if (_bundleVerifier.IsSoftwareUpdaterBundle())
                return StartPageType.WelcomePageSoftwareUpdater;
            if (_bundleVerifier.IsSpeedupBundle())
                return StartPageType.WelcomePageSpeedup;
            if (_bundleVerifier.IsVpnBundle())
            {
                // Any status other than Compliant suppresses the VPN welcome page instead of
                // falling back to the generic one.
                if (_tradeComplianceStatus.Value.Value != TradeComplianceStatus.Compliant)
                {
                    return Maybe<StartPageType>.None;
                }
                return StartPageType.WelcomePageVpn;
                
            }
            
            return StartPageType.WelcomePage;
        }

        /// <summary>
        /// For example, with the timestamp present, a VPN or speedup bundle gets no page, a
        /// software updater bundle gets its welcome page, and any other bundle gets
        /// AfterInstallReminder.
        /// </summary>
        private Maybe<StartPageType> GetStartPageTypeBasedOnBundle()
        {
            if (_bundleVerifier.IsVpnBundle() || _bundleVerifier.IsSpeedupBundle())
                return Maybe<StartPageType>.None;

            return _bundleVerifier.IsSoftwareUpdaterBundle()
                ? StartPageType.WelcomePageSoftwareUpdater
                : StartPageType.AfterInstallReminder;
        }

        private static bool WasAfterInstallPageShownBefore(ISettings userSettings)
        {
            DateTime? lastShownTime = userSettings.Read<DateTime?>(SettingsSections.TransientState, 
                "AfterInstallPageShown");
            // Only the timestamp's presence matters; the stored time is never compared.
            return lastShownTime.HasValue;
        }
    }
}
