using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    /// <summary>
    /// Telemetry service interface
    /// </summary>
    public interface ITelemetryServiceBase
    {
        /// <summary>
        /// Sends <see cref="TelemetrySmartScanFixedIssuesEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetrySmartScanFixedIssuesArgs"/></param>
        void SmartScanIssuesFixed(TelemetrySmartScanFixedIssuesArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryAppOpenedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryAppOpenedArgs"/></param>
        void AppOpened(TelemetryAppOpenedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryPurchaseClickEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryRawArgs"/></param>
        void PurchaseClick(TelemetryRawArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryPurchaseScreensEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryRawArgs"/></param>
        void PurchaseScreens(TelemetryRawArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryButtonClickEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryButtonClickArgs"/></param>
        void ButtonClick(TelemetryButtonClickArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryToggleButtonClickEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryToggleButtonClickArgs"/></param>
        void ToggleButtonClick(TelemetryToggleButtonClickArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryShowScreenEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryShowScreenArgs"/></param>
        void ShowScreen(TelemetryShowScreenArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryShowPopupEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryShowPopupArgs"/></param>
        void ShowPopup(TelemetryShowPopupArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryShowBannerEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryShowBannerArgs"/></param>
        void ShowBanner(TelemetryShowBannerArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryPopupButtonClickEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryPopupButtonClickArgs"/></param>
        void PopupButtonClick(TelemetryPopupButtonClickArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryCloseUiEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryUiCloseArgs"/></param>
        void CloseUi(TelemetryUiCloseArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryErrorEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryErrorArgs"/></param>
        void Error(TelemetryErrorArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryFileShredderUseEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryFileShredderUseArgs"/></param>
        void FileShredderUse(TelemetryFileShredderUseArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryDriverUpdaterScanEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryDriverUpdaterScanArgs"/></param>
        void DriverUpdaterScan(TelemetryDriverUpdaterScanArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryDriverUpdaterUpdateRequestedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryDriverUpdaterUpdateRequestedArgs"/></param>
        void DriverUpdaterUpdateRequested(TelemetryDriverUpdaterUpdateRequestedArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryDriverUpdaterUpdateResultEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryDriverUpdaterUpdateResultArgs"/></param>
        void DriverUpdaterUpdateResult(TelemetryDriverUpdaterUpdateResultArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryAvScanIssuesFixedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryAvScanIssuesFixedArgs"/></param>
        void AvScanIssuesFixed(TelemetryAvScanIssuesFixedArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryAvUpdateFinishedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryAvUpdateFinishedArgs"/></param>
        void AvUpdateFinished(TelemetryAvUpdateFinishedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryQuarantineUsedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="QuarantineUsedArgs"/></param>
        void QuarantineUsed(QuarantineUsedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryFeedbackShownEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="FeedbackShownArgs"/></param>
        void FeedbackShown(FeedbackShownArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryCustomerFeedbackEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="CustomerFeedbackArgs"/></param>
        void CustomerFeedback(CustomerFeedbackArgs args);

        /// <summary>
        ///  Sends <see cref="TelemetryFirewallUsedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="FirewallUsedArgs"/></param>
        void FirewallUsed(FirewallUsedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryVpnConnectEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryVpnConnectionArgs"/></param>
        void VpnConnect(TelemetryVpnConnectionArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryVpnDisconnectEvent"/> event
        /// </summary>
        void VpnDisconnect();

        /// <summary>
        /// Sends <see cref="TelemetryVpnTrafficLimitReachedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryVpnTrafficEventArgs"/></param>
        void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryVpnUpgradeClickEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryVpnUpgradeClickArgs"/></param>
        void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args);

        /// <summary>
        /// Sends  <see cref="TelemetryOptimizerScanEvent"/> event 
        /// </summary>
        /// <param name="args"><see cref="TelemetryOptimizerArgs"/></param>
        void OptimizerScan(TelemetryOptimizerArgs args);
        
        /// <summary>
        /// Sends <see cref="TelemetryOptimizerOptimizeEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryOptimizerArgs"/></param>
        void OptimizerOptimize(TelemetryOptimizerArgs args);

        /// <summary>
        /// Sends  <see cref="TelemetryOptimizerUpsellEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryOptimizerUpsellArgs"/></param>
        void OptimizerUpsell(TelemetryOptimizerUpsellArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryGameBoosterGameOptimizedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryGameBoosterGameOptimizedArgs"/></param>
        void GameBoosterGameOptimized(TelemetryGameBoosterGameOptimizedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryGameBoosterOptimizationFlagChangedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryGameBoosterOptimizationFlagChangedArgs"/></param>
        void GameBoosterOptimizationFlagChanged(TelemetryGameBoosterOptimizationFlagChangedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryGameBoosterGameListChangedEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryGameBoosterGameListChangedArgs"/></param>
        void GameBoosterGameListChanged(TelemetryGameBoosterGameListChangedArgs args);

        /// <summary>
        /// Sends <see cref="TelemetryProtectionModulesEvent"/> event
        /// </summary>
        /// <param name="args"><see cref="TelemetryProtectionModulesArgs"/></param>
        void ProtectionModules(TelemetryProtectionModulesArgs args);

        /// <summary>
        /// Sends a new insight message tracking event for messages shown. 
        /// </summary>
        /// <param name="args"> <see cref="TelemetryInProductMessageShownArgs"/> </param>
        void InProductMessageShown(TelemetryInProductMessageShownArgs args);

        /// <summary>
        /// Sends a new event for the light mode conditions check
        /// </summary>
        /// <param name="args"> <see cref="TelemetryLightModeConditionsCheckArgs"/></param>
        void LightModeConditionsCheck(TelemetryLightModeConditionsCheckArgs args);

        /// <summary>
        /// Generic Tracking event
        /// </summary>
        void TrackEvent(TelemetryEventArgs args);
    }
}
