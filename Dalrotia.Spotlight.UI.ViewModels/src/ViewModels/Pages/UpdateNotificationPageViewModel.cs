/*
 * Backs the update notification page, which offers a smart scan start and installs its own window
 * close strategy while shown. On each show it pushes the strategy and stores the first-shown time
 * in UTC, but only if no time is stored yet. Hiding pops the same strategy.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System;
    using System.Windows.Input;
    using DryIocAttributes;
    using Prism.Commands;
    using Prism.Events;
    using Spotlight.Common.Utils.Settings;
    using Spotlight.Common.Utils.Timer;
    using Spotlight.Core.Foundation;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.Core.Ui.Windows;
    using Spotlight.Core.Ui.Windows.MainWindow;
    using Spotlight.UI.Common.Interface.Settings;
    using Spotlight.UI.Common.Navigation;
    using Spotlight.UI.ViewModels.Helper;
    using Spotlight.UI.ViewModels.Helper.SmartScan;
    using Spotlight.UI.ViewModels.ViewModels.Helper;
    using Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;

    [ExportEx(typeof(UpdateNotificationPageViewModel))]
    [ExportEx(typeof(IUpdateNotificationPageViewModel))]
    [Navigation]
    internal sealed class UpdateNotificationPageViewModel : StartPageViewModel, IUpdateNotificationPageViewModel
    {
        private readonly IClock _clock;
        private readonly ICurrentUserSettings _userSettings;
        private readonly IMainWindowModel _mainWindowModel;
        private readonly IWindowCloseStrategy _windowCloseStrategy;

        public UpdateNotificationPageViewModel(ICurrentUserSettings userSettings, IClock clock,
            INavigationService navigationService, ISmartScanFlow smartScanFlow, ICommandLineArgs commandLineArgs,
            IEventAggregator eventAggregator, IMainWindowModel mainWindowModel,
            IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory)
            : base(userSettings, navigationService, smartScanFlow)
        {
            _clock = clock;
            _userSettings = userSettings;
            _mainWindowModel = mainWindowModel;
            // Created with the "update_notification_close" key; the same instance is pushed and
            // popped, so the main window's stack stays balanced.
            _windowCloseStrategy = closeStrategyFactory.Create("update_notification_close");
            // Uses the base StartSmartScan, so the started flag is written and the dashboard shown
            // before the scan begins.
            StartScanCommand = new DelegateCommand(() =>
            {
                StartSmartScan("smart_scan_start_scan_from_update_notification");
            });
        }

        public ICommand StartScanCommand { get; }

        public override void OnViewIsShown()
        {
            _mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
            // Example: on the first show the setting is missing, null is returned and UtcNow is
            // stored. On later shows the stored value is kept, so the setting keeps the first
            // time.
            var updateNotificationFirstShownUtc =
                _userSettings.Read<DateTime?>(SettingsSections.MsiInstallationData,
                    "UpdateNotificationFirstShownUtc", null);
            if (updateNotificationFirstShownUtc == null)
            {
                _userSettings.Write(SettingsSections.MsiInstallationData,
                    "UpdateNotificationFirstShownUtc", _clock.UtcNow);
            }

            base.OnViewIsShown();
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Pops before base handling, mirroring the push in OnViewIsShown.
            _mainWindowModel.PopCloseStrategy(_windowCloseStrategy);
            base.OnStartHidingView(newViewModel);
        }
    }
}
