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
    /// First install page: what the antivirus brings, with a button that starts the installation
    /// and one that goes back to the security tiles.
    /// </summary>
    [ExportEx]
    public class InstallIntroViewModel : InstallViewModelBase
    {
        private readonly IInstallWorkflow _installWorkflow;
        private readonly INavigationService _navigationService;

        public InstallIntroViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            IInstallWorkflow installWorkflow,
            INavigationService navigationService)
            : base(telemetryService, translator, product, securityViewModel)
        {
            _installWorkflow = installWorkflow;
            _navigationService = navigationService;
        }

        public ICommand InstallCommand => GetCommand(nameof(InstallCommand), () => _installWorkflow.Install());

        public ICommand BackCommand => GetCommand(nameof(BackCommand), () => _navigationService.NavigateTo<SecurityTilesViewModel>());
    }
}
