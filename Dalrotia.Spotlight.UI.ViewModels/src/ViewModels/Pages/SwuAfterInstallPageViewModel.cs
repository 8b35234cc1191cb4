/*
 * Follows the same pattern as the speed-up after-install page, applied to the software updater.
 * Both buttons send telemetry and go to the dashboard through the base class. The start button
 * then awaits dispatch of the app command by name.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DryIocAttributes;
    using Prism.Commands;
    using Spotlight.Common.Interface.Arguments;
    using Spotlight.Common.Utils.Settings;
    using Spotlight.Common.Utils.Timer;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.UI.Common.AppCommands;
    using Spotlight.UI.Common.Commands;
    using Spotlight.UI.Common.Extensions;
    using Spotlight.UI.Common.Interface.Settings;
    using Spotlight.UI.Common.Navigation;
    using Spotlight.UI.ViewModels.Helper.SmartScan;
    using Spotlight.UI.ViewModels.ViewModels.Helper;

    /// <summary>
    ///     Class provides a backing store for the software updater after install page;
    ///     it dispatches FindOutdatedAppsCommand when the start button is clicked
    /// </summary>
    [ExportEx]
    [Navigation]
    public class SwuAfterInstallPageViewModel : AfterInstallPageViewModelBase
    {
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;

        public SwuAfterInstallPageViewModel(ICurrentUserSettings userSettings,
            INavigationService navigationService, ISmartScanFlow smartScanFlow,
            IAfterInstallPageIsShownIndicator afterInstallPageIsShownIndicator, IClock clock,
            IAppCommandsDispatcher appCommandsDispatcher) : base(userSettings, navigationService, smartScanFlow,
            afterInstallPageIsShownIndicator, clock)
        {
            _appCommandsDispatcher = appCommandsDispatcher;
            // AsyncCommand lets the dispatch be awaited; NotNowCommand runs synchronously.
            StartScanCommand = new AsyncCommand(async () => await FindOutdatedApps());
            NotNowCommand = new DelegateCommand(NavigateToDashboard);
        }

        public ICommand StartScanCommand { get; }

        public ICommand NotNowCommand { get; }

        /// <summary>
        /// Navigation happens before the dispatch, so the dashboard is already shown when the
        /// command runs; the telemetry name marks this page as the source.
        /// </summary>
        private async Task FindOutdatedApps()
        {
            SendTelemetryAndGoToDashboard("swu_scan_start_scan_from_swuafterinstall");
            await _appCommandsDispatcher.DispatchAsync("FindOutdatedAppsCommand");
        }

        /// <summary>
        /// Only records the dismissal and goes to the dashboard; no scan is started.
        /// </summary>
        private void NavigateToDashboard()
        {
            SendTelemetryAndGoToDashboard("swu_scan_not_now_click_from_swuafterinstall");
        }
    }
}
