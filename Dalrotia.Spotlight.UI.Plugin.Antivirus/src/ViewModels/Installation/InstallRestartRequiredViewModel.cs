/*
 * Turns the user's choice after an install that needs a restart into actions. Each of the two
 * commands first records a telemetry button click, then either asks the restart service to restart
 * the machine or navigates to the security tiles page. Leaving the page resets the installation
 * tile progress shared with the install workflow.
 */
using System.Windows.Input;

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Shown for RestartRequired and ReinstallationRequired statuses; offers an immediate restart
    /// or a return to the security tiles.
    /// </summary>
    [ExportEx]
    public class InstallRestartRequiredViewModel : InstallViewModelBase
    {
        /// <summary>
        /// Kept here, as well as passed to the base constructor, so the command handlers can record
        /// clicks.
        /// </summary>
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly ISystemRestartService _systemRestartService;
        private readonly IInstallationTileProgress _progress;
        private readonly INavigationService _navigationService;

        public InstallRestartRequiredViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel,
            ISystemRestartService systemRestartService,
            IInstallationTileProgress progress,
            INavigationService navigationService)
            : base(telemetryService, translator, product, securityViewModel)
        {
            _telemetryService = telemetryService;
            _systemRestartService = systemRestartService;
            _progress = progress;
            _navigationService = navigationService;
        }
        
        /// <summary>
        /// Each getter passes its own name to GetCommand as the key, together with the handler to
        /// run.
        /// </summary>
        public ICommand RestartCommand => GetCommand(nameof(RestartCommand), Restart);

        public ICommand RestartLaterCommand => GetCommand(nameof(RestartLaterCommand), RestartLater);
        
        /// <summary>
        /// Clears the tile progress whenever this page is left, so the tile no longer shows the
        /// finished installation.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            // The reset runs before the base hiding logic, whatever the next view model is.
            _progress.Reset();

            base.OnStartHidingView(newViewModel);
        }

        private void Restart()
        {
            // Telemetry comes first, then the restart request; RestartLater keeps the same order
            // under its own button name.
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "deploy_av_restart_required_restart" });

            _systemRestartService.Restart();
        }

        private void RestartLater()
        {
            _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "deploy_av_restart_required_restart_later" });

            // Returns to the security tiles without requesting any restart.
            _navigationService.NavigateTo<SecurityTilesViewModel>();
        }
    }
}
