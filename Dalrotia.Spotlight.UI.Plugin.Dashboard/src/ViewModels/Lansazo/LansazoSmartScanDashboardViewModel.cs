/*
 * Drives the smart scan dashboard page. It combines the EDR module's protection status with issue
 * counts from the latest scan to pick the status text, image and accent brush, and offers commands
 * to start a scan or turn protection on. UpdateProtectionStatus recomputes status and counts. It
 * runs at construction, on every module status change the antivirus service reports, and each time
 * the page is shown. The status bar view model is created in OnShowView and disposed in
 * OnStartHidingView, so those calls are expected to pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Antivirus;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using System.Reactive.Disposables;
using ColorScheme = Dalrotia.Spotlight.Common.ProductLabel.Base.ColorScheme;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Lansazo {
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public class LansazoSmartScanDashboardViewModel : ViewModel, ISmartScanDashboard {
        private readonly IImagePathProvider _imagePathProvider;
        private readonly INavigationService _navigationService;
        private readonly IAntivirusFeature _avFeature;
        private readonly IAntivirusModuleServiceClient _antivirusModuleService;
        private readonly IReadOnlyGlobalSettings _globalSettings;
        private readonly ICurrentUserSettings _userSettings;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IFactory<IStatusBarViewModel> _statusBarFactory;
        private readonly ISmartScanFlow _smartScanFlow;
        private readonly ILansazoSmartScanContext _lansazoSmartScanContext;
        private bool _isBeta;
        /// <summary>
        /// Any status other than Enabled makes the page report unprotected, including the Disabled
        /// fallback used when the status query fails.
        /// </summary>
        private AntivirusModuleStatus _status;
        /// <summary>
        /// Both counts are reset to 0 on each refresh and stay 0 unless the local background scan
        /// finished after the cloud scan.
        /// </summary>
        private int _totalIssuesCount;
        private int _criticalIssuesCount;

        private IStatusBarViewModel _statusBar;

        public IStatusBarViewModel SmartScanDashboardStatusBarViewModel {
            get {
                return _statusBar;
            }
            set {
                SetProperty(ref _statusBar, value);
            }
        }

        public bool HasIssues => _totalIssuesCount > 0;

        /// <summary>
        /// Only Enabled counts as protected.
        /// </summary>
        public bool IsProtected => _status == AntivirusModuleStatus.Enabled;

        public LansazoSmartScanDashboardViewModel(
            IImagePathProvider imagePathProvider,
            INavigationService navigationService,
            IAntivirusFeature avFeature,
            IAntivirusModuleServiceClient antivirusModuleService,
            IReadOnlyGlobalSettings globalSettings,
            ICurrentUserSettings userSettings,
            IDownloadSource downloadSource,
            IMainMenuModel mainMenuModel,
            IFactory<IStatusBarViewModel> statusBarFactory,
            IColorSchemeSelector colorScheme,
            ISmartScanFlow smartScanFlow,
            ILansazoSmartScanContext lansazoSmartScanContext
        ) {
            _imagePathProvider = imagePathProvider;
            _navigationService = navigationService;
            _avFeature = avFeature;
            _antivirusModuleService = antivirusModuleService;
            _globalSettings = globalSettings;
            _userSettings = userSettings;
            _mainMenuModel = mainMenuModel;
            _statusBarFactory = statusBarFactory;
            _smartScanFlow = smartScanFlow;
            _lansazoSmartScanContext = lansazoSmartScanContext;

            // Goes through the IsBeta setter rather than the field, so a beta download source
            // shows the beta banner during construction.
            IsBeta = downloadSource.IsBeta;

            // The handler ignores the event arguments and re-queries the EDR status, so every
            // reported change leads to a full refresh.
            _antivirusModuleService.ModuleStatusChanged += (sender, args) => UpdateProtectionStatus();

            colorScheme.ColorSchemeChanged += OnColorSchemeChanged;

            // The two text properties are built from translated strings, so they are registered as
            // language dependent.
            LanguageDependentProperties.Add(nameof(SmartScanStatusText));
            LanguageDependentProperties.Add(nameof(SmartScanSecondaryStatusText));
            UpdateProtectionStatus();
        }

        /// <summary>
        /// The accent brush has three outcomes. Protected with no issues gives good; critical
        /// issues or no protection gives bad; otherwise it is a warning. Example: protected with 3
        /// issues, 0 critical, gives WarningStateShadowBrush. Unprotected with 0 issues gives
        /// MarkerBadStateBrush.
        /// </summary>
        public object AccentImageBrush => (SolidColorBrush)Application.Current.FindResource(IsProtected && !HasIssues ? "GoodStateBgBrush" : HasCriticalIssues || !IsProtected ? "MarkerBadStateBrush" : "WarningStateShadowBrush");

        /// <summary>
        /// Chooses the image with the same three-way rule as AccentImageBrush, so the image and
        /// brush always agree.
        /// </summary>
        public object StatusImage => _imagePathProvider.GetImagePath(IsProtected && !HasIssues ? "imgStatusOkay" : HasCriticalIssues || !IsProtected ? "imgStatusAlert" : "imgStatusIssue");

        /// <summary>
        /// Both timestamps default to DateTime.MinValue, so the line is hidden until at least one
        /// scan has a recorded finish time.
        /// </summary>
        public bool IsSecondaryStatusTextVisible => GetLastScanTimestamp() != DateTime.MinValue;

        public string SmartScanStatusText {
            get {
                // Missing protection takes priority, so the issue count never appears in the
                // primary text while unprotected.
                if (!IsProtected) return Translation.Translate("DashboardStatusUnprotected");
                return !HasIssues ? Translation.Translate("DashboardStatusProtected") : string.Format(Translation.Translate("DashboardStatusIssues"), _totalIssuesCount);
            }
        }

        /// <summary>
        /// The issues string appears here only when the page is unprotected and has issues, because
        /// the primary text then shows the unprotected message. Every other case shows the last
        /// scan time. Example: unprotected with 2 issues shows the issues text with accent tags
        /// stripped and 2 inserted. Protected with 2 issues shows the last scan time.
        /// </summary>
        public string SmartScanSecondaryStatusText => IsProtected || !HasIssues ?
            string.Format(Translation.Translate("DashboardLastSmartScan"), GetFormattedLastScanTimestamp()) :
            string.Format(RemoveAccentTag(Translation.Translate("DashboardStatusIssues")), _totalIssuesCount);

        public bool IsBeta {
            get => _isBeta;
            set {
                // The banner is shown only on a false-to-true change, so assigning true again does
                // not repeat it.
                if (value && ! _isBeta) {
                    TelemetryService.ShowBanner(new TelemetryShowBannerArgs { Banner = "betaInformation" });
                }
                SetProperty(ref _isBeta, value);
            }
        }

        public ICommand SmartScanCommand => GetCommand(nameof(SmartScanCommand), delegate {
            TelemetryService.ButtonClick("lansazo_smart_scan_start_scan");
            _smartScanFlow.Start();
        });


        public ICommand TurnOnCommand => GetCommand(nameof(TurnOnCommand), delegate {
            TelemetryService.ButtonClick("lansazo_smart_scan_turn_on_protection");
            // Without the antivirus feature, the page navigates to the security tiles and opens
            // the InstallAntivirus tile. If that tile is absent, the navigation still happens but
            // nothing opens.
            if (!_avFeature.IsAvailable) {
                var installAntivirusTile = _navigationService.NavigateTo<SecurityTilesViewModel>().Tiles.FirstOrDefault(t => t.Name == "InstallAntivirus");
                if (installAntivirusTile != null) {
                    // Assigning to the SerialDisposable disposes any earlier registration, so
                    // repeated clicks leave one navigate-back handler. The handler clears itself
                    // after returning to the dashboard, so it fires once.
                    _navigateBack.Disposable = _navigationService.RegisterNavigateBack(() => {
                        _navigationService.NavigateToDashboard();
                        _navigateBack.Disposable = null;
                    });
                    installAntivirusTile.OpenCommand.Execute(this);
                }
            }
            else {
                // With the feature available, it asks the service to enable the EDR module. The
                // resulting ModuleStatusChanged event then refreshes the page.
                _antivirusModuleService.SetStatus(new SetStatusArgs {
                    Module = AntivirusModule.Edr,
                    Status = AntivirusModuleStatus.Enabled,
                    Source = AntivirusActionSource.AsProduct
                });
            }
        });

        public override void OnShowView(object previousViewModel) {
            _mainMenuModel.SetMenuState(MenuState.ShowAllMenus);
            // A fresh status bar is created on every show, because the previous one was disposed
            // when the page started hiding.
            SmartScanDashboardStatusBarViewModel = _statusBarFactory.Create();
            RaiseAllPropertiesChanged();
            // Re-reads status and scan results on every show, since scans or protection changes
            // may have happened while the page was hidden.
            UpdateProtectionStatus();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel) {
            // The assistant notification is skipped when moving to another page whose short name
            // starts with lansazosmartscan, so it appears only when leaving the smart scan area
            // with issues still open.
            if (HasIssues && !GetViewModelShortName(newViewModel?.ToString()).ToLower().StartsWith("lansazosmartscan")) {
                _mainMenuModel.ShowNotification(Category.SmartScan);
            }
            // Releases the status bar created in OnShowView.
            _statusBar.Dispose();
            base.OnStartHidingView(newViewModel);
        }

        public void UpdateFeatures() {
        }

        /// <summary>
        /// Holds at most one pending navigate-back registration from TurnOnCommand.
        /// </summary>
        private readonly SerialDisposable _navigateBack = new SerialDisposable();

        private void OnColorSchemeChanged(object sender, ColorScheme e) {
            // Only the accent brush is resolved from color-scheme resources, so it is the only
            // property re-raised.
            RaisePropertyChanged(nameof(AccentImageBrush));
        }

        private bool HasCriticalIssues => _criticalIssuesCount > 0;

        /// <summary>
        /// Strips the accent markup so the translated issues string can serve as plain secondary
        /// text.
        /// </summary>
        private string RemoveAccentTag(string str) {
            return str.Replace("<accent>", string.Empty).Replace("</accent>", string.Empty);
        }

        private void UpdateProtectionStatus() {
            var statusResponse = _antivirusModuleService.GetStatus(new GetStatusArgs { Module = AntivirusModule.Edr });
            // A failed query is treated as Disabled, so the dashboard shows unprotected rather
            // than a stale state.
            _status = statusResponse.Response == EResponse.Success ? statusResponse.Status : AntivirusModuleStatus.Disabled;

            var lastSmartScanLocallyDateTime = _globalSettings.Read<DateTime>(SettingsSections.BackgroundScan, "FinishedTime", DateTime.MinValue);
            var lastSmartScanRemotelyDateTime = _userSettings.Read(SettingsSections.SmartCloudScan, "FinishedTime", DateTime.MinValue);

            _totalIssuesCount = 0;
            _criticalIssuesCount = 0;

            // Only local background scan results are stored here, so counts are taken only when
            // the local scan is strictly newer. Example: local finished at 10:00 and cloud at
            // 09:00 gives counts from local results. Equal times leave both counts at 0.
            if (lastSmartScanLocallyDateTime > lastSmartScanRemotelyDateTime) {
                var lastScanResults = _globalSettings.Read<IEnumerable<Finding>>(SettingsSections.BackgroundScan, "Results", Enumerable.Empty<Finding>()).ToList();
                if (lastScanResults.ContainsIssues()) {
                    // The paid-license flow keeps every finding. Otherwise, findings whose issue
                    // type is one of the advanced scans are left out of both counts.
                    var exclusionOfFindings = lastScanResults.Where(
                                                                        f => _lansazoSmartScanContext.IsPaidLicenseFlow() || !LansazoFindingsDefinitions.AdvancedScans.Contains(f.IssueType)
                                                                    )
                                                             .ToList();
                    // The total skips findings with Severity.None, and the critical count is a
                    // subset of it.
                    _totalIssuesCount = exclusionOfFindings.Count(f => f.Severity != Severity.None);
                    _criticalIssuesCount = exclusionOfFindings.Count(f => f.Severity == Severity.Critical);
                }
            }

            // Raises change notifications for every derived property, since the status, counts and
            // timestamps all feed several of them.
            RaiseAllPropertiesChanged();
        }

        private DateTime GetLastScanTimestamp() {
            DateTime lastSmartScanLocallyDateTime = _globalSettings.Read<DateTime>(SettingsSections.BackgroundScan, "FinishedTime", DateTime.MinValue);
            DateTime lastSmartScanRemotelyDateTime = _userSettings.Read<DateTime>(SettingsSections.SmartCloudScan, "FinishedTime", DateTime.MinValue);
            // Returns the later of the two finish times. When they are equal, either value is the
            // same, and with no scans it is DateTime.MinValue.
            return lastSmartScanLocallyDateTime <= lastSmartScanRemotelyDateTime ? lastSmartScanRemotelyDateTime : lastSmartScanLocallyDateTime;
        }

        private string GetFormattedLastScanTimestamp() {
            SpecialDateTimeConverter converter = new SpecialDateTimeConverter();
            DateTime lastScanTimestamp = GetLastScanTimestamp();
            // Falls back to the culture's short date when the converter returns null.
            return converter.Convert(lastScanTimestamp, typeof(object), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() ?? lastScanTimestamp.ToShortDateString();
        }
    }
}
