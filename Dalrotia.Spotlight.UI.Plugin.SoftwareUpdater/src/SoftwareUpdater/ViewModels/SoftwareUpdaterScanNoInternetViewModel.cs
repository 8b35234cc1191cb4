/*
 * Backs the page shown when a scan cannot reach the internet. It offers a retry command that
 * records a button click in telemetry and starts the scan again, and a cancel command that clears
 * the error state and leaves for the security tiles. Retry itself does not navigate, so which page
 * follows a retry depends on what the workflow reports.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Referenced by DryIoC")]
    public class SoftwareUpdaterScanNoInternetViewModel : SoftwareUpdaterViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly ISoftwareUpdaterWorkflow _softwareUpdaterWorkflow;
        private readonly ITileProgress _tileProgress;

        public SoftwareUpdaterScanNoInternetViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            ISecurityViewModel securityViewModel,
            INavigationService navigationService,
            ISoftwareUpdaterWorkflow softwareUpdaterWorkflow,
            IProduct product,
            ITileProgress tileProgress
        )
            : base(telemetryService, translator, securityViewModel, product)
        {
            _navigationService = navigationService;
            _softwareUpdaterWorkflow = softwareUpdaterWorkflow;
            _tileProgress = tileProgress;
        }

        public ICommand RetryCommand => GetCommand(nameof(RetryCommand), Retry);

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), Cancel);

        private void Retry()
        {
            // The click is logged before the scan starts, so it is recorded even if StartScan
            // throws.
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "swu_retry_scan"
            });

            _softwareUpdaterWorkflow.StartScan();
        }

        private void Cancel()
        {
            // Same order as AcknowledgeError on the general error page: tile progress reset,
            // workflow error cleared, then navigation.
            _tileProgress.Reset("Security");
            _softwareUpdaterWorkflow.ResetScanError();
            _navigationService.NavigateTo<SecurityTilesViewModel>();
        }
    }
}
