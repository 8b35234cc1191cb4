/*
 * Backs the page shown after a scan fails with a general error, offering one command that
 * dismisses the error and returns to the security tiles. SoftwareUpdaterProxyViewModel selects
 * this page through ShowScanGeneralErrorView.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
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
    public class SoftwareUpdaterScanErrorViewModel : SoftwareUpdaterViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly ISoftwareUpdaterWorkflow _softwareUpdaterWorkflow;
        private readonly ITileProgress _tileProgress;

        public SoftwareUpdaterScanErrorViewModel(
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

        /// <summary>
        /// Bound by the page's button; runs AcknowledgeError, which takes no parameter.
        /// </summary>
        public ICommand AcknowledgeErrorCommand => GetCommand(nameof(AcknowledgeErrorCommand), AcknowledgeError);

        /// <summary>
        /// Clears the Security tile's progress and the workflow's scan error before navigating, so
        /// the tiles page is reached with neither still set. Cancel on the no-internet page runs
        /// the same three steps in the same order.
        /// </summary>
        private void AcknowledgeError()
        {
            _tileProgress.Reset("Security");
            _softwareUpdaterWorkflow.ResetScanError();
            _navigationService.NavigateTo<SecurityTilesViewModel>();
        }
    }
}
