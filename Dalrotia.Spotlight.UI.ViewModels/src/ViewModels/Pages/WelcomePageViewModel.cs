/*
 * Welcome page that records each time it is shown and offers either starting a smart scan or
 * postponing it. Both start commands run the same scan and differ only in the label passed with
 * it. Postponing goes through RemindLaterAndQuit when the app was launched at logon and otherwise
 * sends telemetry and opens the dashboard.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Windows.Input;
    using Dalrotia.Spotlight.UI.Common.Interface.Settings;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.ViewModels.Helper;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using global::DryIocAttributes;

    [ExportEx]
    [Navigation]
    public class WelcomePageViewModel : StartPageViewModel
    {
        private readonly IWelcomePageModel _model;
        private readonly ICommandLineArgs _commandLineArgs;

        public WelcomePageViewModel(
            IWelcomePageModel model, 
            ICurrentUserSettings userSettings,
            ICommandLineArgs commandLineArgs,
            INavigationService navigationService,
            ISmartScanFlow smartScanFlow)
            : base(userSettings, navigationService, smartScanFlow)
        {
            _model = model;
            _commandLineArgs = commandLineArgs;
        }

        public override void OnShowView(object previousViewModel)
        {
            // The shown event is recorded before the base class handles the view.
            _model.SavePageShownEvent();

            base.OnShowView(previousViewModel);
        }

        public ICommand StartScanCommand
        {
            get { return GetCommand("StartScanCommand", () => StartSmartScan("smart_scan_start_scan_from_welcome2")); }
        }

        public ICommand StartScanLinkCommand
        {
            get { return GetCommand("StartScanLinkCommand", () => StartSmartScan("smart_scan_start_scan_from_welcome2_link")); }
        }

        public ICommand RemindMeLaterCommand
        {
            get
            {
                return GetCommand("RemindMeLaterCommand", () =>
                {
                    // The command-line arguments tell a launch at logon apart from an ordinary
                    // start; both branches pass the same click label.
                    if (_commandLineArgs.IsShownAtLogon())
                    {
                        RemindLaterAndQuit("smart_scan_remind_click");
                    }
                    else 
                    {
                        SendTelemetryAndGoToDashboard("smart_scan_remind_click");
                    }
                });
            }
        }
    }
}
