/*
 * Backs the software updater reminder page. It derives from the plain ViewModel rather than the
 * after-install base, so it handles its own telemetry and navigation. Each show records a
 * page-shown event through the welcome page model. Both buttons send a telemetry event named from
 * the reminder page enum value with a button-click property, then go to the dashboard; the scan
 * button then awaits dispatch of the app command.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DryIocAttributes;
    using Prism.Commands;
    using Spotlight.Core.Enums;
    using Spotlight.Core.Telemetry;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.Core.Ui.Telemetry;
    using Spotlight.UI.Common.AppCommands;
    using Spotlight.UI.Common.Commands;
    using Spotlight.UI.Common.Navigation;
    using Spotlight.UI.Common.ViewModels;

    /// <summary>
    ///     Class provides a backing store for the software updater after install reminder page;
    ///     it dispatches FindOutdatedAppsCommand when the run scan button is clicked
    /// </summary>
    [ExportEx]
    [Navigation]
    public sealed class SwuAfterInstallReminderPageViewModel : ViewModel
    {
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;
        private readonly INavigationService _navigationService;
        private readonly IWelcomePageModel _welcomePageModel;
        /// <summary>
        /// Telemetry goes through this injected instance rather than the static TelemetryService
        /// used by the base-derived pages.
        /// </summary>
        private readonly ITelemetry _telemetry;

        public SwuAfterInstallReminderPageViewModel(IAppCommandsDispatcher appCommandsDispatcher,
            INavigationService navigationService, IWelcomePageModel welcomePageModel, ITelemetry telemetry)
        {
            _appCommandsDispatcher = appCommandsDispatcher;
            _navigationService = navigationService;
            _welcomePageModel = welcomePageModel;
            _telemetry = telemetry;
            RunScanCommand = new AsyncCommand(async () => await RunScan());
            NotNowCommand = new DelegateCommand(NotNow);
        }

        public ICommand RunScanCommand { get; }

        public ICommand NotNowCommand { get; }

        /// <summary>
        /// Saves the shown event on every show, not only the first, and before base handling.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _welcomePageModel.SavePageShownEvent();

            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// The event is built and sent in one chain; navigation comes before the dispatch, so the
        /// scan starts with the dashboard visible.
        /// </summary>
        private async Task RunScan()
        {
            _telemetry.CreateEvent(EnumValues.GetDescription(TelemetryEvent.SwuAfterInstallReminderPage))
                .WithProperty(TelemetryProperties.ButtonClick("swu_scan_start_scan_from_swuafterinstallreminder"))
                .Send();
            _navigationService.NavigateToDashboard();

            await _appCommandsDispatcher.DispatchAsync("FindOutdatedAppsCommand");
        }

        /// <summary>
        /// Uses the same event name as RunScan; only the button-click value differs, so the two
        /// buttons can be told apart.
        /// </summary>
        private void NotNow()
        {
            _telemetry.CreateEvent(EnumValues.GetDescription(TelemetryEvent.SwuAfterInstallReminderPage))
                .WithProperty(TelemetryProperties.ButtonClick("swu_scan_not_now_click_from_swuafterinstallreminder"))
                .Send();
            _navigationService.NavigateToDashboard();
        }
    }
}
