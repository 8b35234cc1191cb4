/*
 * Page view model for a notification about antivirus migration. It exposes image keys and GIF file
 * URIs, all picked for the active color scheme through one suffix fixed at construction, plus a
 * brush from application resources and a command that navigates to the security tab. While shown,
 * it records that the notification was shown and pushes its own window close strategy onto the
 * main window model; hiding pops that same instance. The class is exported under both its concrete
 * type and IAvMigrationNotificationPageViewModel.
 */
#nullable enable

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.ProductLabel.Base;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Core.Foundation;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.Core.Ui.Resources;
    using Dalrotia.Spotlight.Core.Ui.Windows;
    using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
    using Dalrotia.Spotlight.UI.Common.Interface.Settings;
    using Dalrotia.Spotlight.UI.Common.Navigation;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
    using Dalrotia.Spotlight.UI.Resources.ColorScheme;
    using ColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
    using DryIocAttributes;
    using Prism.Commands;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    [ExportEx(typeof(AvMigrationNotificationPageViewModel))]
    [ExportEx(typeof(IAvMigrationNotificationPageViewModel))]
    [Navigation]
    internal sealed class AvMigrationNotificationPageViewModel : StartPageViewModel, IAvMigrationNotificationPageViewModel
    {
        private readonly ICurrentUserSettings _userSettings;
        private readonly IImagePathProvider _imagePathProvider;
        private readonly IWindowCloseStrategy _windowCloseStrategy;
        private readonly IMainWindowModel _mainWindowModel;

        /// <summary>
        /// Decided once in the constructor: "_bright" under the Dark scheme and empty otherwise, so
        /// a scheme change after construction isn't picked up.
        /// </summary>
        private readonly string _colorSchemeSuffix;

        public AvMigrationNotificationPageViewModel(
            ICurrentUserSettings userSettings,
            INavigationService navigationService,
            ISmartScanFlow smartScanFlow,
            IColorSchemeSelector colorSchemeSelector,
            IImagePathProvider imagePathProvider,
            IMainWindowModel mainWindowModel,
            IFactory<string, NotificationWindowCloseStrategy> closeStrategyFactory)
            : base(userSettings, navigationService, smartScanFlow)
        {
            this._userSettings = userSettings;
            this._imagePathProvider = imagePathProvider;
            this._mainWindowModel = mainWindowModel;
            // The factory builds a close strategy keyed by this label, and the instance is kept so
            // the same object is pushed and popped.
            this._windowCloseStrategy = closeStrategyFactory.Create("avmigrationnotification_close");
            this._colorSchemeSuffix = colorSchemeSelector.ActiveColorScheme == ColorScheme.Dark ? "_bright" : string.Empty;
        }

        public override void OnShowView(object? previousViewModel)
        {
            // A true flag under "AvMigrationNotificationShown" in transient state is written each
            // time the view is shown.
            this._userSettings.Write(SettingsSections.TransientState, "AvMigrationNotificationShown", true);
            this._mainWindowModel.PushCloseStrategy(this._windowCloseStrategy);
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object? newViewModel)
        {
            // Pops the exact instance pushed in OnShowView; this pairing keeps the main window's
            // strategy stack balanced across show and hide.
            this._mainWindowModel.PopCloseStrategy(this._windowCloseStrategy);
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Image keys gain the suffix; for example, "imgWebProtectionMigration" becomes
        /// "imgWebProtectionMigration_bright" under the Dark scheme.
        /// </summary>
        public object? WebProtectionImage => this._imagePathProvider.GetImagePath($"imgWebProtectionMigration{this._colorSchemeSuffix}");

        public object? ScansImage => this._imagePathProvider.GetImagePath($"imgScansMigration{this._colorSchemeSuffix}");

        public object? SettingsImage => this._imagePathProvider.GetImagePath($"imgSettingsMigration{this._colorSchemeSuffix}");

        /// <summary>
        /// GIF paths are built under Gifs/Antivirus in the application's base directory, and a new
        /// Uri is created on every read.
        /// </summary>
        public Uri WebProtectionGifSource => new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gifs", "Antivirus", $"stronger-protection{this._colorSchemeSuffix}.gif"));

        public Uri ScansGifSource => new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gifs", "Antivirus", $"scans{this._colorSchemeSuffix}.gif"));

        public Uri SettingsGifSource => new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gifs", "Antivirus", $"settings_updated{this._colorSchemeSuffix}.gif"));

        /// <summary>
        /// Null when there is no current Application or the resource isn't found, since
        /// TryFindResource returns null in that case.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ShadowColor => (System.Windows.Media.SolidColorBrush)Application.Current?.TryFindResource("MainBackground");

        /// <summary>
        /// A new DelegateCommand is created on each read, and its string parameter names the
        /// clicked button.
        /// </summary>
        public ICommand OpenSecurityTabCommand => new DelegateCommand<string>(button => this.NavigateToSecurityTab(button));

        private void NavigateToSecurityTab(string button)
        {
            // The parameter is appended to "avmigrationnotification_"; for example, "scans" gives
            // "avmigrationnotification_scans".
            this.TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = $"avmigrationnotification_{button}" });
            // Navigation to the dashboard comes first, then to the security page within it.
            this.NavigationService.NavigateToDashboard();
            this.NavigationService.NavigateTo<ViewModels.Pages.Security.SecurityViewModel>();
        }
    }
}
