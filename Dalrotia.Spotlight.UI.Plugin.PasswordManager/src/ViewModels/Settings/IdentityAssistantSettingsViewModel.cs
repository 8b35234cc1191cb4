/*
 * Backs the Identity Assistant settings page by reading two boolean settings under provider key
 * "IdentityAssistant"; the user can toggle only ShowInSmartScan. A toggle without Prime or an
 * Identity Assistant license leaves the value unchanged and records the attempt. It also starts an
 * upsell that closes settings, runs the purchase flow and reopens settings on this page. A
 * LicenseChanged event reloads both settings and, if a license is now present, applies the
 * recorded toggle. Manage opens the web dashboard.
 */
namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels.Settings
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using System.Threading.Tasks;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Arguments;
    using Dalrotia.Spotlight.Common.Interface.Response;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.UI.Common;
    using Dalrotia.Spotlight.UI.Common.AppCommands;
    using Dalrotia.Spotlight.UI.Common.Settings;
    using Dalrotia.Spotlight.UI.Common.Url;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
    using Dalrotia.Spotlight.UI.ViewModels.Commands;
    using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
    using Serilog;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Interface.Connect;
    using Functional;

    [Export]
    public sealed class IdentityAssistantSettingsViewModel : ViewModel
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<IdentityAssistantSettingsViewModel>();
        private readonly ILicenseServiceClient _licenseService;
        private readonly IUpsellFlow _upsellFlow;
        private readonly IAppCommandsDispatcher _appCommands;
        private readonly ISettingsPagesInfoContainer _settingsPagesInfoContainer;
        private readonly ISettingsServiceClient _settingsService;
        private readonly IIdentityAssistantLogic _identityAssistantLogic;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Name of the setting whose change waited for a license; OnLicenseChanged consumes and
        /// clears it.
        /// </summary>
        private Maybe<string> _pendingSettingToChange;

        public IdentityAssistantSettingsViewModel(
            ILicenseServiceClient licenseService,
            ISettingsServiceClient settingsService,
            IUpsellFlow upsellFlow,
            IAppCommandsDispatcher appCommands,
            ISettingsPagesInfoContainer settingsPagesInfoContainer,
            IIdentityAssistantLogic identityAssistantLogic,
            ITaskRunner taskRunner)
        {
            _licenseService = licenseService;
            _upsellFlow = upsellFlow;
            _appCommands = appCommands;
            _settingsPagesInfoContainer = settingsPagesInfoContainer;
            _identityAssistantLogic = identityAssistantLogic;
            _taskRunner = taskRunner;
            _settingsService = settingsService;
            // Stays subscribed for the view model's lifetime, so license changes reload settings
            // even while the page isn't shown.
            _licenseService.LicenseChanged += OnLicenseChanged;
        }

        public string IsMonitoringEnabledText
        {
            get
            {
                // The key resolves to "SettingsIdentityAssistantMonitoringIsOn" or
                // "SettingsIdentityAssistantMonitoringIsOff".
                return Translation.Translate("SettingsIdentityAssistantMonitoringIs" + (_isMonitoringEnabled ? "On" : "Off"));
            }
        }

        public string ShowInSmartScanText
        {
            get
            {
                return Translation.Translate("SettingsIdentityAssistant" + (_showInSmartScan ? "On" : "Off"));
            }
        }

        public bool ShowInSmartScan
        {
            get
            {
                return _showInSmartScan;
            }

            set
            {
                // Without a license the new value is dropped: the field keeps its old value and
                // the attempt is recorded. The upsell is started on a thread pool thread, so the
                // setter returns at once.
                if (!HasLicense())
                {
                    _pendingSettingToChange = nameof(ShowInSmartScan);
                    _taskRunner.StartOnThreadPoolThread(ShowUpsellAsync);
                    return;
                }

                // The text property depends on the field, so it is raised separately after
                // SetProperty, and then the value is persisted.
                SetProperty(ref _showInSmartScan, value);
                RaisePropertyChanged(nameof(ShowInSmartScanText));
                SaveSetting(nameof(ShowInSmartScan), value);
            }
        }

        public ICommand ManageCommand => GetCommand(nameof(ManageCommand), () =>
        {
            _identityAssistantLogic.OpenWebDashboard();
        });

        private bool _isMonitoringEnabled;
        private bool _showInSmartScan;

        public override void OnShowView(object previousViewModel)
        {
            LoadSettings();
            base.OnShowView(previousViewModel);
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            // The null-conditional chain logs null when no main license or no license object is
            // returned.
            _logger.Debug("License changed to {License}", _licenseService.GetMainLicense()?.License?.LicenseId);

            // Reloads first, so the pending toggle below flips the freshly loaded value rather
            // than a stale one.
            LoadSettings();

            // If the license still doesn't qualify, the pending request is discarded anyway,
            // because the reset below runs in both cases.
            if (HasLicense())
            {
                _pendingSettingToChange.MatchSome(settingName =>
                {
                    if (settingName == nameof(ShowInSmartScan))
                    {
                        // Goes through the setter, which checks the license again and saves. For
                        // example, a loaded false becomes true and is stored.
                        ShowInSmartScan = !ShowInSmartScan;
                    }
                });
            }

            // Reset the previous pending setting
            _pendingSettingToChange = Maybe.None;
        }

        private bool HasLicense()
        {
            var licenseResponse = _licenseService.GetMainLicense();
            // Prime counts only when the lookup succeeded; a null license gives false rather than
            // throwing.
            var hasPrime = licenseResponse.Response == EResponse.Success && licenseResponse.License?.IsPrime() == true;
            var hasIdentityAssistantLicense = _identityAssistantLogic.HasLicense();

            _logger.Debug("Has Prime = {IsPrime}, has Identity Assistant license = {IsIdentityAssistLicense}", hasPrime, hasIdentityAssistantLicense);

            return hasPrime || hasIdentityAssistantLicense;
        }

        private void LoadSettings()
        {
            _isMonitoringEnabled = LoadSetting("IsMonitoringEnabled");
            RaisePropertyChanged(nameof(IsMonitoringEnabledText));

            _showInSmartScan = LoadSetting("ShowInSmartScan");
            // ShowInSmartScan is raised because it is a bindable property. Monitoring has only its
            // text property.
            RaisePropertyChanged(nameof(ShowInSmartScan));
            RaisePropertyChanged(nameof(ShowInSmartScanText));
        }

        private bool LoadSetting(string name)
        {
            var response = _settingsService.GetSetting<bool>(new GetSettingArgs()
            {
                SettingsProviderKey = "IdentityAssistant",
                Name = name
            });

            // A failed lookup reads as false, so a missing setting shows as Off.
            return response.Response == EResponse.Success && response.Value;
        }

        private void SaveSetting(string name, bool value)
        {
            _settingsService.SetSetting(new SetSettingArgs<bool>()
            {
                SettingsProviderKey = "IdentityAssistant",
                Name = name,
                Value = value
            });
        }

        private async Task ShowUpsellAsync()
        {
            // Settings are closed before the upsell and reopened once it finishes.
            await _appCommands.DispatchAsync(nameof(CloseSettingsCommand));
            await _upsellFlow.RunAsync(UrlSource.SettingsMenu);
            await _appCommands.DispatchAsync(nameof(ShowSettingsCommand));
            // Marshalled to the UI thread, since this method was started on a thread pool thread.
            UiThreadDispatcher.Invoke(() => _settingsPagesInfoContainer.SelectPage("IdentityAssistant"));
        }
    }
}
