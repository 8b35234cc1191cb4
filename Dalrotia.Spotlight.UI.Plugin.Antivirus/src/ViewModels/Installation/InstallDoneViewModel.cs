using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Shown once the antivirus is installed; OK goes back to the security tiles.
    /// </summary>
    [ExportEx]
    public class InstallDoneViewModel : InstallViewModelBase
    {
        private readonly IInstallationTileProgress _progress;
        private readonly INavigationService _navigationService;

        public InstallDoneViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            IInstallationTileProgress progress,
            INavigationService navigationService)
            : base(telemetryService, translator, product, securityViewModel)
        {
            _progress = progress;
            _navigationService = navigationService;
        }

        public ICommand OkCommand => GetCommand(nameof(OkCommand), () => _navigationService.NavigateTo<SecurityTilesViewModel>());

        /// <summary>
        /// Clears the tile progress whenever this page is left, so the tile no longer shows the
        /// finished installation.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            _progress.Reset();

            base.OnStartHidingView(newViewModel);
        }
    }
}
