/*
 * Base class for start and notification pages that holds navigation, user settings and the smart
 * scan flow. Its three button handlers send telemetry and then start a smart scan, close the main
 * window, or go to the dashboard.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Windows;
    using Spotlight.Common.Interface.Arguments;
    using Spotlight.Common.Interface.Services;
    using Spotlight.Common.Utils.Settings;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.UI.Common.Extensions;
    using Spotlight.UI.Common.Interface.Settings;
    using Spotlight.UI.Common.ViewModels;
    using Spotlight.UI.ViewModels.Helper.SmartScan;
    using Spotlight.UI.ViewModels.ViewModels.Helper;

    public abstract class StartPageViewModel : ViewModel
    {
        protected INavigationService NavigationService { get; }
        protected ICurrentUserSettings UserSettings { get; }
        protected ISmartScanFlow SmartScanFlow { get; }

        protected StartPageViewModel(ICurrentUserSettings userSettings, INavigationService navigationService,
            ISmartScanFlow smartScanFlow)
        {
            UserSettings = userSettings;
            NavigationService = navigationService;
            SmartScanFlow = smartScanFlow;
        }

        /// <summary>
        /// Order: write the started flag to MSI installation settings, send telemetry, show the
        /// dashboard, and only then start the smart scan.
        /// </summary>
        protected void StartSmartScan(string buttonName)
        {
            UserSettings.Write(SettingsSections.MsiInstallationData, "WelcomePageSmartScanStarted",
                true);

            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = buttonName });

            NavigationService.NavigateToDashboard();

            SmartScanFlow.Start();
        }

        /// <summary>
        /// Closes the application's main window if there is one; with no current application or no
        /// main window, only the telemetry is sent.
        /// </summary>
        protected void RemindLaterAndQuit(string buttonName)
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = buttonName });

            Application.Current?.MainWindow?.Close();
        }

        /// <summary>
        /// Uses the string overload of ButtonClick rather than TelemetryButtonClickArgs.
        /// </summary>
        protected void SendTelemetryAndGoToDashboard(string buttonName)
        {
            TelemetryService.ButtonClick(buttonName);
            NavigationService.NavigateToDashboard();
        }
    }
}
