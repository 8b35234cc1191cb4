/*
 * Backs the SHA-2 update notification page, which offers links to two Windows updates identified
 * by KB number, plus a close action. Showing the view records the time in the MSI installation
 * settings. The link command maps its string parameter through a fixed table to a URL, fills in
 * the current UI language and opens it through the product URL manager. Unknown numbers only log a
 * warning. Closing sends telemetry and goes to the dashboard.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Dalrotia.Functional;
    using DryIocAttributes;
    using Prism.Commands;
    using Serilog;
    using Spotlight.Common.Interface.Arguments;
    using Spotlight.Common.Interface.Services;
    using Spotlight.Common.Utils;
    using Spotlight.Common.Utils.Logging;
    using Spotlight.Common.Utils.Settings;
    using Spotlight.Common.Utils.Timer;
    using Spotlight.Core.Ui.Navigation;
    using Spotlight.UI.Common;
    using Spotlight.UI.Common.Extensions;
    using Spotlight.UI.Common.Interface.Settings;
    using Spotlight.UI.Common.Navigation;
    using Spotlight.UI.ViewModels.Helper;
    using Spotlight.UI.ViewModels.Helper.SmartScan;
    using Spotlight.UI.ViewModels.ViewModels.Helper;

    [ExportEx(typeof(Sha2UpdateNotificationPageViewModel))]
    [ExportEx(typeof(ISha2UpdateNotificationPageViewModel))]
    [Navigation]
    internal sealed class Sha2UpdateNotificationPageViewModel : StartPageViewModel, ISha2UpdateNotificationPageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IProductUrlManager _productUrlManager;
        private readonly IClock _clock;
        /// <summary>
        /// Keys are the KB numbers the view passes as command parameters; values are format strings
        /// where {0} takes the culture name.
        /// </summary>
        private readonly Dictionary<string, string> _windowsUpdateUrls;

        private readonly ILogger _logger = LoggerFactory.GetLogger<Sha2UpdateNotificationPageViewModel>();
        private readonly ICurrentUserSettings _userSettings;

        public Sha2UpdateNotificationPageViewModel(ICurrentUserSettings userSettings, INavigationService navigationService,
            ISmartScanFlow smartScanFlow, IProductUrlManager productUrlManager, IClock clock,
            IEnvironment environment) : base(userSettings, navigationService, smartScanFlow)
        {
            _navigationService = navigationService;
            _productUrlManager = productUrlManager;
            _clock = clock;
            _userSettings = userSettings;
            // The 3033929 entry is chosen once, here, by operating system bitness. The 4474419
            // entry has no placeholder, so formatting leaves it unchanged.
            _windowsUpdateUrls = new Dictionary<string, string>
            {
                {
                    "3033929", environment.Is64BitOperatingSystem
                        ? "https://www.microsoft.com/{0}/download/details.aspx?id=46148"
                        : "https://www.microsoft.com/{0}/download/details.aspx?id=46078"
                },
                { "4474419", "https://www.catalog.update.microsoft.com/Search.aspx?q=4474419" }
            };
        }

        /// <summary>
        /// Writes the last-shown time, in local clock time, on every show and before base handling.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _userSettings.Write(SettingsSections.MsiInstallationData, "Sha2UpdatePageLastShown",
                _clock.Now);
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// The getter builds a new DelegateCommand on every read, so two reads return different
        /// instances.
        /// </summary>
        public ICommand WindowsUpdateCommand =>
            new DelegateCommand<string>(kbNumber =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "sha2_update_link" });
                var uiResourceString = GetWindowsUpdateUri(kbNumber);
                // A value opens the URI; None only logs a warning and nothing is shown to the
                // user.
                uiResourceString.Match(_productUrlManager.OpenCustom,
                    () =>
                    {
                        _logger.Warning("Invalid parameter for sha2-update-link received");
                    });
            });

        public ICommand CloseCommand =>
            new DelegateCommand(() =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "close_sha2_update_notification" });
                _navigationService.NavigateToDashboard();
            });

        /// <summary>
        /// Example: "3033929" with current language en-US formats the download URL with en-US in
        /// place of {0}, while "1234" is not in the table and gives None. A null key makes
        /// Dictionary.TryGetValue throw ArgumentNullException instead of returning None.
        /// </summary>
        private Maybe<Uri> GetWindowsUpdateUri(string kbNumber)
        {
            if (!_windowsUpdateUrls.TryGetValue(kbNumber, out var url))
            {
                return Maybe.None;
            }

            var currentLanguage = Translation.CurrentLanguage.Name;
            return new Uri(string.Format(url, currentLanguage));
        }
    }
}
