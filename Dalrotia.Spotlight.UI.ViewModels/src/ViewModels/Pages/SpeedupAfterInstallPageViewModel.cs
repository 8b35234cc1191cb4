/*
 * Backs the speed-up after-install page with two commands: start the optimizer scan or dismiss the
 * page. Both send a button-click telemetry name and go to the dashboard through the base class.
 * The scan command then dispatches the optimizer scan app command by name.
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

    [ExportEx]
    [Navigation]
    public sealed class SpeedupAfterInstallPageViewModel : AfterInstallPageViewModelBase
    {
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;

        public SpeedupAfterInstallPageViewModel(ICurrentUserSettings userSettings, INavigationService navigationService,
            ISmartScanFlow smartScanFlow, IAfterInstallPageIsShownIndicator afterInstallPageIsShownIndicator,
            IClock clock, IAppCommandsDispatcher appCommandsDispatcher) : base(userSettings, navigationService,
            smartScanFlow, afterInstallPageIsShownIndicator, clock)
        {
            _appCommandsDispatcher = appCommandsDispatcher;
            // The scan is wrapped in AsyncCommand so the dispatch is awaited; not-now runs
            // synchronously.
            StartScanCommand = new AsyncCommand(async () => await Optimize());
            NotNowCommand = new DelegateCommand(NavigateToDashboard);
        }

        public ICommand StartScanCommand { get; }

        public ICommand NotNowCommand { get; }

        /// <summary>
        /// Telemetry and dashboard navigation come first, so the scan starts with the dashboard
        /// already showing.
        /// </summary>
        private async Task Optimize()
        {
            SendTelemetryAndGoToDashboard("speedup_scan_start_scan_from_speedupafterinstall");
            await _appCommandsDispatcher.DispatchAsync("StartOptimizerScanCommand");
        }

        private void NavigateToDashboard()
        {
            // Only records the dismissal and goes to the dashboard; no scan is started.
            SendTelemetryAndGoToDashboard("speedup_scan_not_now_click_from_speedupafterinstall");
        }
    }
}
