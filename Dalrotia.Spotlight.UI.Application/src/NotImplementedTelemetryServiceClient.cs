/*
 * Implements ITelemetryServiceClient with no behaviour: each of its thirty-six methods throws
 * NotImplementedException as soon as it is called, before looking at its argument. As a result no
 * telemetry is recorded, and any caller that does not catch the exception fails at that call.
 * Every method has the same body, so the exception tells a caller only which member it reached,
 * never anything about the data it passed.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using System;

namespace Dalrotia.Spotlight.UI.Application
{
    public class NotImplementedTelemetryServiceClient : ITelemetryServiceClient
    {
        /// <summary>
        /// StartupTracker.SendAppOpenEvent ends by calling this method after building source,
        /// variant and action, so that whole path throws here when this client is the one injected.
        /// </summary>
        public void AppOpened(TelemetryAppOpenedArgs args)
        {
            throw new NotImplementedException();
        }

        public void AvScanIssuesFixed(TelemetryAvScanIssuesFixedArgs args)
        {
            throw new NotImplementedException();
        }

        public void AvUpdateFinished(TelemetryAvUpdateFinishedArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// ButtonClick, PopupButtonClick and ToggleButtonClick are separate members with their own
        /// argument types, and all three throw.
        /// </summary>
        public void ButtonClick(TelemetryButtonClickArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A call made while the UI is closing throws as well, so it surfaces during shutdown.
        /// </summary>
        public void CloseUi(TelemetryUiCloseArgs args)
        {
            throw new NotImplementedException();
        }

        public void CustomerFeedback(CustomerFeedbackArgs args)
        {
            throw new NotImplementedException();
        }

        public void DriverUpdaterScan(TelemetryDriverUpdaterScanArgs args)
        {
            throw new NotImplementedException();
        }

        public void DriverUpdaterUpdateRequested(TelemetryDriverUpdaterUpdateRequestedArgs args)
        {
            throw new NotImplementedException();
        }

        public void DriverUpdaterUpdateResult(TelemetryDriverUpdaterUpdateResultArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reporting an error through this client raises a new exception instead, so error paths
        /// that report telemetry must tolerate it.
        /// </summary>
        public void Error(TelemetryErrorArgs args)
        {
            throw new NotImplementedException();
        }

        public void FeedbackShown(FeedbackShownArgs args)
        {
            throw new NotImplementedException();
        }

        public void FileShredderUse(TelemetryFileShredderUseArgs args)
        {
            throw new NotImplementedException();
        }

        public void FirewallUsed(FirewallUsedArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The three GameBooster methods cover list changes, per-game optimization and flag
        /// changes; each throws on its first call, so none can be used to count events.
        /// </summary>
        public void GameBoosterGameListChanged(TelemetryGameBoosterGameListChangedArgs args)
        {
            throw new NotImplementedException();
        }

        public void GameBoosterGameOptimized(TelemetryGameBoosterGameOptimizedArgs args)
        {
            throw new NotImplementedException();
        }

        public void GameBoosterOptimizationFlagChanged(TelemetryGameBoosterOptimizationFlagChangedArgs args)
        {
            throw new NotImplementedException();
        }

        public void InProductMessageShown(TelemetryInProductMessageShownArgs args)
        {
            throw new NotImplementedException();
        }

        public void LightModeConditionsCheck(TelemetryLightModeConditionsCheckArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The generic event method throws just like the typed ones, so switching a caller from a
        /// typed method to TrackEvent does not avoid the exception.
        /// </summary>
        public void TrackEvent(TelemetryEventArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// OptimizerOptimize and OptimizerScan take the same argument type but are separate
        /// members, and both throw.
        /// </summary>
        public void OptimizerOptimize(TelemetryOptimizerArgs args)
        {
            throw new NotImplementedException();
        }

        public void OptimizerScan(TelemetryOptimizerArgs args)
        {
            throw new NotImplementedException();
        }

        public void OptimizerUpsell(TelemetryOptimizerUpsellArgs args)
        {
            throw new NotImplementedException();
        }

        public void PopupButtonClick(TelemetryPopupButtonClickArgs args)
        {
            throw new NotImplementedException();
        }

        public void ProtectionModules(TelemetryProtectionModulesArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// PurchaseClick and PurchaseScreens both take TelemetryRawArgs; neither reads it, so even
        /// a null argument ends in the same exception.
        /// </summary>
        public void PurchaseClick(TelemetryRawArgs args)
        {
            throw new NotImplementedException();
        }

        public void PurchaseScreens(TelemetryRawArgs args)
        {
            throw new NotImplementedException();
        }

        public void QuarantineUsed(QuarantineUsedArgs args)
        {
            throw new NotImplementedException();
        }

        public void ShowBanner(TelemetryShowBannerArgs args)
        {
            throw new NotImplementedException();
        }

        public void ShowPopup(TelemetryShowPopupArgs args)
        {
            throw new NotImplementedException();
        }

        public void ShowScreen(TelemetryShowScreenArgs args)
        {
            throw new NotImplementedException();
        }

        public void SmartScanIssuesFixed(TelemetrySmartScanFixedIssuesArgs args)
        {
            throw new NotImplementedException();
        }

        public void ToggleButtonClick(TelemetryToggleButtonClickArgs args)
        {
            throw new NotImplementedException();
        }

        public void VpnConnect(TelemetryVpnConnectionArgs args)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The only method without an argument; it throws all the same.
        /// </summary>
        public void VpnDisconnect()
        {
            throw new NotImplementedException();
        }

        public void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args)
        {
            throw new NotImplementedException();
        }

        public void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args)
        {
            throw new NotImplementedException();
        }
    }
}
