using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    /// <summary>
    /// Proxy for telemetry. Every event is forwarded to the telemetry host, whose DefaultResponse
    /// is dropped.
    /// </summary>
    [ExportEx(typeof(ITelemetryServiceClient))]
    [ExportEx(typeof(ITelemetryServiceBase))]
    public class ClientTelemetryService : ClientBaseService, ITelemetryServiceClient
    {
        public ClientTelemetryService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(ITelemetryServiceHost);

        public void SmartScanIssuesFixed(TelemetrySmartScanFixedIssuesArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(SmartScanIssuesFixed));
        }

        public void AppOpened(TelemetryAppOpenedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(AppOpened));
        }

        public void PurchaseClick(TelemetryRawArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(PurchaseClick));
        }

        public void PurchaseScreens(TelemetryRawArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(PurchaseScreens));
        }

        public void ButtonClick(TelemetryButtonClickArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ButtonClick));
        }

        public void ToggleButtonClick(TelemetryToggleButtonClickArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ToggleButtonClick));
        }

        public void ShowScreen(TelemetryShowScreenArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ShowScreen));
        }

        public void ShowPopup(TelemetryShowPopupArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ShowPopup));
        }

        public void ShowBanner(TelemetryShowBannerArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ShowBanner));
        }

        public void PopupButtonClick(TelemetryPopupButtonClickArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(PopupButtonClick));
        }

        public void CloseUi(TelemetryUiCloseArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(CloseUi));
        }

        public void Error(TelemetryErrorArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(Error));
        }

        public void FileShredderUse(TelemetryFileShredderUseArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(FileShredderUse));
        }

        public void DriverUpdaterScan(TelemetryDriverUpdaterScanArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(DriverUpdaterScan));
        }

        public void DriverUpdaterUpdateRequested(TelemetryDriverUpdaterUpdateRequestedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(DriverUpdaterUpdateRequested));
        }

        public void DriverUpdaterUpdateResult(TelemetryDriverUpdaterUpdateResultArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(DriverUpdaterUpdateResult));
        }

        public void AvScanIssuesFixed(TelemetryAvScanIssuesFixedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(AvScanIssuesFixed));
        }

        public void AvUpdateFinished(TelemetryAvUpdateFinishedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(AvUpdateFinished));
        }

        public void QuarantineUsed(QuarantineUsedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(QuarantineUsed));
        }

        public void FeedbackShown(FeedbackShownArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(FeedbackShown));
        }

        public void CustomerFeedback(CustomerFeedbackArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(CustomerFeedback));
        }

        public void FirewallUsed(FirewallUsedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(FirewallUsed));
        }

        public void VpnConnect(TelemetryVpnConnectionArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(VpnConnect));
        }

        public void VpnDisconnect()
        {
            SendCommand<DefaultResponse>(nameof(VpnDisconnect));
        }

        public void VpnTrafficLimitReached(TelemetryVpnTrafficEventArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(VpnTrafficLimitReached));
        }

        public void VpnUpgradeClick(TelemetryVpnUpgradeClickArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(VpnUpgradeClick));
        }

        public void OptimizerScan(TelemetryOptimizerArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(OptimizerScan));
        }

        public void OptimizerOptimize(TelemetryOptimizerArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(OptimizerOptimize));
        }

        public void OptimizerUpsell(TelemetryOptimizerUpsellArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(OptimizerUpsell));
        }

        public void GameBoosterGameOptimized(TelemetryGameBoosterGameOptimizedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(GameBoosterGameOptimized));
        }

        public void GameBoosterOptimizationFlagChanged(TelemetryGameBoosterOptimizationFlagChangedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(GameBoosterOptimizationFlagChanged));
        }

        public void GameBoosterGameListChanged(TelemetryGameBoosterGameListChangedArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(GameBoosterGameListChanged));
        }

        public void ProtectionModules(TelemetryProtectionModulesArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ProtectionModules));
        }

        public void InProductMessageShown(TelemetryInProductMessageShownArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(InProductMessageShown));
        }

        public void LightModeConditionsCheck(TelemetryLightModeConditionsCheckArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(LightModeConditionsCheck));
        }

        public void TrackEvent(TelemetryEventArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(TrackEvent));
        }
    }
}
