/*
 * Page view model for the after-install screen, exported for the container and marked for
 * navigation. It adds only two commands: StartScanCommand passes a fixed label to the inherited
 * StartSmartScan, and RemindMeLaterCommand passes another to the inherited
 * SendTelemetryAndGoToDashboard. Recording that the page was shown is left to
 * AfterInstallPageViewModelBase.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Windows.Input;
    using Core.Ui.Navigation;
    using DryIocAttributes;
    using UI.ViewModels.Helper.SmartScan;
    using UI.Common.Interface.Settings;
    using UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Helper;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Common.Utils.Timer;

    [ExportEx]
    [Navigation]
    public class AfterInstallPageViewModel : AfterInstallPageViewModelBase
    {
        public AfterInstallPageViewModel(
            ICurrentUserSettings userSettings,
            INavigationService navigationService,
            ISmartScanFlow smartScanFlow,
            IAfterInstallPageIsShownIndicator afterInstallPageIsShownIndicator,
            IClock clock)
            : base(userSettings, navigationService, smartScanFlow, afterInstallPageIsShownIndicator, clock)
        {
        }

        public ICommand StartScanCommand => GetCommand(
            nameof(StartScanCommand),
            () =>
            {
                StartSmartScan("smart_scan_start_scan_from_afterinstall");
            });

        public ICommand RemindMeLaterCommand => GetCommand(
            nameof(RemindMeLaterCommand),
            () =>
            {
                // This label differs from the start-scan one, so the two buttons can be told
                // apart.
                SendTelemetryAndGoToDashboard("smart_scan_remind_click_from_afterinstall");
            });
    }
}
