/*
 * View model for the after-install reminder page, with the same start-scan and remind-later
 * commands as the after-install page but its own labels. Showing the view first saves a page-shown
 * event through IWelcomePageModel and then hands over to StartPageViewModel. The remind-later
 * behavior depends on how the app was started, which is checked through ICommandLineArgs.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.ViewModels.Helper;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Core.Ui.Navigation;
    using DryIocAttributes;
    using UI.Common.Interface.Settings;
    using UI.Common.Navigation;

    [ExportEx]
    [Navigation]
    public sealed class AfterInstallReminderPageViewModel : StartPageViewModel
    {
        private readonly IWelcomePageModel _welcomePageModel;
        private readonly ICommandLineArgs _commandLineArgs;

        public AfterInstallReminderPageViewModel(
            IWelcomePageModel welcomePageModel,
            ICurrentUserSettings userSettings,
            ISmartScanFlow smartScanFlow,
            ICommandLineArgs commandLineArgs,
            INavigationService navigationService)
            : base(userSettings, navigationService, smartScanFlow)
        {
            _welcomePageModel = welcomePageModel;
            _commandLineArgs = commandLineArgs;
        }

        public ICommand StartScanCommand => GetCommand(
            nameof(StartScanCommand),
            () =>
            {
                StartSmartScan("smart_scan_start_scan_from_afterinstallreminder");
            });

        public ICommand RemindMeLaterCommand => GetCommand(
            nameof(RemindMeLaterCommand),
            () =>
            {
                // When IsShownAtLogon reports true, the inherited RemindLaterAndQuit is used;
                // otherwise the same label goes to SendTelemetryAndGoToDashboard.
                if (_commandLineArgs.IsShownAtLogon())
                {
                    RemindLaterAndQuit("smart_scan_remind_click_from_afterinstallreminder");
                }
                else
                {
                    SendTelemetryAndGoToDashboard("smart_scan_remind_click_from_afterinstallreminder");
                }
            });

        public override void OnShowView(object previousViewModel)
        {
            // Saved before base.OnShowView, so the event is recorded before any base handling of
            // the show.
            _welcomePageModel.SavePageShownEvent();
            base.OnShowView(previousViewModel);
        }
    }
}
