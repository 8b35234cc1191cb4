using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// A page for an installation that did not finish: it offers to try the installation again or
    /// to go back to the security tiles.
    /// </summary>
    public abstract class InstallErrorViewModelBase : InstallViewModelBase
    {
        private readonly IInstallWorkflow _installWorkflow;
        private readonly IInstallationTileProgress _progress;
        private readonly INavigationService _navigationService;

        protected InstallErrorViewModelBase(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            IInstallWorkflow installWorkflow,
            IInstallationTileProgress progress,
            INavigationService navigationService)
            : base(telemetryService, translator, product, securityViewModel)
        {
            _installWorkflow = installWorkflow;
            _progress = progress;
            _navigationService = navigationService;
        }

        public ICommand TryAgainCommand => GetCommand(nameof(TryAgainCommand), () => _installWorkflow.Install());

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), () => _navigationService.NavigateTo<SecurityTilesViewModel>());

        /// <summary>
        /// Clears the tile progress whenever this page is left, so the tile no longer shows the
        /// failed installation.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            _progress.Reset();

            base.OnStartHidingView(newViewModel);
        }
    }
}
