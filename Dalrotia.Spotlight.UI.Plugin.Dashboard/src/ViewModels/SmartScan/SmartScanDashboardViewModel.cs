/*
 * View model for the smart scan dashboard tile: it shows how many background-scan findings fall
 * into the security, performance and privacy categories and the highest severity of each. It also
 * tracks which of those categories are enabled, picks a localized description and button label,
 * and offers commands to start a scan, open results, run a trial upsell or open the beta page. The
 * cached status-service value gates the scan button and whether findings are shown at all.
 * Category flags come from user settings at construction and are recomputed and saved on license
 * changes. Findings are refreshed only when the view is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Events;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using DryIocAttributes;
using Prism.Events;
using Serilog;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.SmartScan
{
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public sealed class SmartScanDashboardViewModel : ViewModel, ISmartScanDashboard
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanDashboardViewModel>(Component.ViewModels);

        private readonly IBackgroundScannerServiceClient _backgroundScanner;
        private readonly IIssueTypeProvider _issueTypeProvider;
        private readonly UI.Common.Interface.Settings.ICurrentUserSettings _settings;
        private readonly IFeatureSet _featureSet;
        private readonly ILicenseServiceClient _licenseService;
        private readonly IIssueTypeVisibilityProvider _issueTypeVisibilityProvider;
        private readonly ITelemetryServiceClient _telemetryService;
        private readonly INavigationService _navigationService;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IFactory<IStatusBarViewModel> _statusBarFactory;
        private readonly ISmartScanFlow _smartScanFlow;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        private readonly IUpsellFlow _upsellFlow;
        private readonly ISmartFixingResult _smartFixingResult;
        private readonly ISmartScanResult _smartScanResult;

        /// <summary>
        /// Set only when background findings with issues were applied while status was Ok; read
        /// when the view starts hiding to decide on a main-menu notification.
        /// </summary>
        private bool _showNotification;
        /// <summary>
        /// Read once in the constructor and then kept current by the StatusChanged handler; drives
        /// the button state, the hint and whether findings are applied.
        /// </summary>
        private StatusType _status;
        /// <summary>
        /// A new status bar is created on every OnShowView and disposed when the view starts
        /// hiding.
        /// </summary>
        private IStatusBarViewModel _statusBar;

        private int _securityIssuesCount;
        /// <summary>
        /// A null severity means the category has no counted findings; ResetTopicIconResults
        /// restores that state.
        /// </summary>
        private Severity? _securityIssuesSeverity;
        private int _privacyIssuesCount;
        private Severity? _privacyIssuesSeverity;
        private int _performanceIssuesCount;
        private Severity? _performanceIssuesSeverity;

        private bool _isMonthlyToYearlyBannerShown;
        private bool _isBeta;

        /// <summary>
        /// These defaults are overwritten by LoadFeatures during construction.
        /// </summary>
        private bool _hasSecurityFeature = true;
        private bool _hasPrivacyFeature = true;
        private bool _hasPerformanceFeature = true;
        /// <summary>
        /// Backing fields hold resource keys, not text; the public getters translate them on every
        /// read.
        /// </summary>
        private string _smartscanDescription = "DashboardSmartscanDescription";
        private string _dashboardSmartscanBtnLabel = "DashboardSmartscanBtnLabel";

        /// <summary>
        /// Bit values 1, 2 and 4 are stored as one int under "DashboardFeatures"; for example,
        /// security plus privacy is stored as 1 | 4 = 5.
        /// </summary>
        [Flags]
        private enum Features
        {
            Security = 1 << 0,
            Performance = 1 << 1,
            Privacy = 1 << 2
        }

        /// <summary>
        /// The status and license handlers are wired here; IsBeta and LoadFeatures run before any
        /// view is shown, so their setters already raise notifications and recompute the
        /// description.
        /// </summary>
        public SmartScanDashboardViewModel(IFactory<IStatusBarViewModel> statusBarFactory, IBackgroundScannerServiceClient backgroundScanner, IStatusService statusService, IIssueTypeProvider issueTypeProvider, UI.Common.Interface.Settings.ICurrentUserSettings settings, IFeatureSet featureSet, ILicenseServiceClient licenseService, IIssueTypeVisibilityProvider issueTypeVisibilityProvider, ITelemetryServiceClient telemetryService, INavigationService navigationService, IMainMenuModel mainMenuModel, IDownloadSource downloadSource, ISmartScanFlow smartScanFlow, IReadOnlyProductFeatureSet productFeatureSet, IUpsellFlow upsellFlow, ISmartFixingResult smartFixingResult, ISmartScanResult smartScanResult)
        {
            _statusBarFactory = statusBarFactory;
            _backgroundScanner = backgroundScanner;
            _status = statusService.GetStatus();
            _settings = settings;
            _issueTypeProvider = issueTypeProvider;
            _featureSet = featureSet;
            _licenseService = licenseService;
            _issueTypeVisibilityProvider = issueTypeVisibilityProvider;
            _telemetryService = telemetryService;
            _navigationService = navigationService;
            _mainMenuModel = mainMenuModel;
            _smartScanFlow = smartScanFlow;
            _productFeatureSet = productFeatureSet;
            _upsellFlow = upsellFlow;
            _smartFixingResult = smartFixingResult;
            _smartScanResult = smartScanResult;
            // _isBeta starts false, so a beta download source sends the beta banner telemetry
            // here, once per instance.
            IsBeta = downloadSource.IsBeta;
            // IsSmartScanButtonEnabled and ShowSmartScanHint are computed from _status and have no
            // setter, so they must be notified by hand; findings are not reloaded here, only the
            // description is.
            statusService.StatusChanged += (sender, args) =>
            {
                _status = args.Value;
                RaisePropertyChanged("IsSmartScanButtonEnabled");
                RaisePropertyChanged("ShowSmartScanHint");

                UpdateSmartScanDescription();
            };

            // Each of these getters translates a resource key on read, so a change notification
            // alone is enough to refresh their text.
            LanguageDependentProperties.Add("SmartscanDescription");
            LanguageDependentProperties.Add("DashboardSmartscanBtnLabel");
            LanguageDependentProperties.Add("DashboardPrivacyTooltip");

            // Restores the last saved category flags instead of querying the feature set, so the
            // tile has its layout before any license event arrives.
            LoadFeatures();

            // A license change can alter feature availability and Pro status, which
            // ShowGetFreeTrialBtn depends on.
            _licenseService.LicenseChanged += (sender, args) =>
            {
                UpdateFeatures();
                RaisePropertyChanged("ShowGetFreeTrialBtn");
            };
        }

        public ICommand ShowResultCmd
        {
            get
            {
                return GetCommand("ShowResultCmd", () =>
                {
                    TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_show_results" });
                    _navigationService.NavigateTo<SmartScanResultOverviewViewModel>();
                });
            }
        }

        public ICommand SmartScanCmd
        {
            get
            {
                return GetCommand("SmartScanCmd", () =>
                {
                    TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_start_scan" });
                    _smartScanFlow.Start();
                });
            }
        }

        public ICommand GetFreeTrialCommand
        {
            get
            {
                return GetCommand("GetFreeTrialCommand", () =>
                {
                    _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_get_free_trial" });
                    _logger.Debug("Starting trial upsell");
                    _upsellFlow.RunAsync(UrlSource.SmartScanTrialOnDashboard, null, null);
                });
            }
        }

        public ICommand OpenBetaInformationPage {
            get {
                return GetCommand("OpenBetaInformationPage", () => {
                    _telemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "betaInformation" });
                    _navigationService.NavigateTo<BetaInformationTabViewModel>();    
                });               
            }
        }

        /// <summary>
        /// Order matters: the status bar must exist before all properties are raised, and the
        /// description must be chosen after the findings have set the counts it checks first.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _mainMenuModel.SetMenuState(MenuState.MenuHidden);

            SmartScanDashboardStatusBarViewModel = _statusBarFactory.Create();

            RaiseAllPropertiesChanged();
            
            UpdateBackgroundScanResults();
            UpdateSmartScanDescription();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // No notification is raised when the next view's short name starts with "smartscan"
            // (case-insensitive), so moving between smart scan pages stays quiet.
            if (_showNotification && !GetViewModelShortName(newViewModel?.ToString()).ToLower().StartsWith("smartscan"))
            {
                _mainMenuModel.ShowNotification(Category.SmartScan);
            }
            // Disposed here because OnShowView creates a fresh status bar each time the view is
            // shown.
            _statusBar.Dispose();
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Keeps only supported issue types whose "FeatureSmartScan" feature is available, maps
        /// them to categories and removes duplicates. For example, if only performance issue types
        /// are available, performance becomes true, security and privacy become false, and 2 is
        /// saved.
        /// </summary>
        public void UpdateFeatures() { 
            var activatedFeatures = _issueTypeProvider.GetSupportedIssueTypes().Where(IsAvailable)
                                                      .Select(FindingsDefinitions.GetCategoryOf)
                                                      .Distinct().ToArray();

            HasSecurityFeature = activatedFeatures.Contains(IssueCategory.Security);
            HasPerformanceFeature =  activatedFeatures.Contains(IssueCategory.Performance);
            HasPrivacyFeature = activatedFeatures.Contains(IssueCategory.Privacy);

            // Starting at 0 lets the first branch assign rather than OR without losing any bits.
            Features features = 0;
            if (HasSecurityFeature)
                features = Features.Security;
            if (HasPerformanceFeature)
                features |= Features.Performance;
            if (HasPrivacyFeature)
                features |= Features.Privacy;

            // Saved so LoadFeatures can restore the same layout the next time the view model is
            // constructed.
            _settings.Write(SettingsSections.UserInterface, "DashboardFeatures", (int)features);
        }

        protected override void Dispose(bool disposing)
        {
            _statusBar?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Branches are checked in priority order: any counted findings switch both the description
        /// and the label to background-scan text; otherwise security-only or performance-only get
        /// their own text; then the trial text; then the default. For example, security plus
        /// privacy with no findings gives "DashboardSmartscanIsecDescription". The label is reset
        /// first so that only the findings branch changes it.
        /// </summary>
        private void UpdateSmartScanDescription() {
            DashboardSmartscanBtnLabel = "DashboardSmartscanBtnLabel";
            if (SecurityIssuesCount > 0 || PerformanceIssuesCount > 0 || PrivacyIssuesCount > 0) {
                SmartscanDescription = "BackgroundScanDescription";
                DashboardSmartscanBtnLabel = "DashboardBackgroundScanBtnLabel";
            } else if (HasSecurityFeature && !HasPerformanceFeature) {
                SmartscanDescription = "DashboardSmartscanIsecDescription";
            } else if (!HasSecurityFeature && HasPerformanceFeature) {
                SmartscanDescription = "DashboardSmartscanSpeedupProDescription";
            } else if (ShowGetFreeTrialBtn) {
                SmartscanDescription = "DashboardGetFreeTrialDescription";
            } else {
                SmartscanDescription = "DashboardSmartscanDescription";
            }
        }

        private void UpdateBackgroundScanResults()
        {
            // Resetting first clears counts from an earlier show when there are no findings now or
            // the status is not Ok.
            ResetTopicIconResults();
            _showNotification = false;

            // The findings are applied only when the status is Ok and they contain issues;
            // otherwise the counts stay at zero and no notification is raised.
            _backgroundScanner.GetFindings().Findings
                .Where(x => _status == StatusType.Ok && x.ContainsIssues())
                .MatchSome(findings =>
                {
                    SetTopicIconResults(findings);
                    _showNotification = true;
                });
        }

        private void ResetTopicIconResults()
        {
            SecurityIssuesCount = 0;
            PerformanceIssuesCount = 0;
            PrivacyIssuesCount = 0;
            SecurityIssuesSeverity = null;
            PrivacyIssuesSeverity = null;
            PerformanceIssuesSeverity = null;
        }

        private void SetTopicIconResults(IReadOnlyCollection<Finding> findings)
        {
            // Each category is computed on its own over the same findings, so the order of these
            // three calls does not matter.
            var (issueCountPerformance, maxSeverityPerformance) = GetFinding(findings, IssueCategory.Performance);
            PerformanceIssuesCount = issueCountPerformance;
            PerformanceIssuesSeverity = maxSeverityPerformance;

            var (issueCountSecurity, maxSeveritySecurity) = GetFinding(findings, IssueCategory.Security);
            SecurityIssuesCount = issueCountSecurity;
            SecurityIssuesSeverity = maxSeveritySecurity;

            var (issueCountPrivacy, maxSeverityPrivacy) = GetFinding(findings, IssueCategory.Privacy);
            PrivacyIssuesCount = issueCountPrivacy;
            PrivacyIssuesSeverity = maxSeverityPrivacy;
        }

        /// <summary>
        /// Counts every finding in the category with a non-zero Value, including findings hidden
        /// for the current license. Hidden findings add to the count but are ranked as
        /// Severity.Good when taking the maximum. For example, two findings that are both hidden
        /// give (2, Good), not (2, null); null is returned only when no finding matches.
        /// </summary>
        private (int, Severity?) GetFinding(IEnumerable<Finding> findings, IssueCategory category)
        {
            // Fetched once per call; a missing main license passes null to the visibility check.
            var mainLicense = _licenseService.GetMainLicense()?.License;

            var filteredIssues = findings
                .Where(finding => FindingsDefinitions.GetCategoryOf(finding.IssueType) == category && finding.Value != 0)
                .ToList();

            if (!filteredIssues.Any())
            {
                return (0, null);
            }

            var maxSeverity = filteredIssues.Max(issue =>
                _issueTypeVisibilityProvider.IsVisibleDuringScan(issue.IssueType, mainLicense)
                    ? issue.Severity
                    : Severity.Good);

            return (filteredIssues.Count, maxSeverity);
        }

        private void LoadFeatures()
        {
            // When nothing is saved yet, 255 sets every bit, so all three categories are shown
            // until UpdateFeatures writes real values.
            var features = (Features)_settings.Read(SettingsSections.UserInterface, "DashboardFeatures", 255);

            HasSecurityFeature = features.HasFlag(Features.Security);
            HasPerformanceFeature = features.HasFlag(Features.Performance);
            HasPrivacyFeature = features.HasFlag(Features.Privacy);
        }

        private bool IsAvailable(IssueType issueType)
        {
            // The feature key is "FeatureSmartScan" followed by the issue type's string form.
            return _featureSet.IsAvailable($"FeatureSmartScan{issueType}");
        }

        /// <summary>
        /// Always false, so ShowSmartScanBtn is always true and the hint depends only on the
        /// status.
        /// </summary>
        public bool ShowResultBtn { get { return false; } } 

        public bool ShowSmartScanBtn { get { return !ShowResultBtn; } }

        public bool ShowSmartScanHint => ShowSmartScanBtn && _status == StatusType.Ok;
        
        public bool IsSmartScanButtonEnabled => _status == StatusType.Ok;

        /// <summary>
        /// Shown only if the product feature set has "SmartScanTrialOnDashboard" (a false or null
        /// result hides it), and then only if fixing left unresolved items or any scan finding is
        /// not Ok, and the main license is missing or not Pro.
        /// </summary>
        public bool ShowGetFreeTrialBtn
        {
            get
            {
                // Comparing with true treats both false and null as "not enabled".
                if (_productFeatureSet.Contains("SmartScanTrialOnDashboard") != true) return false;


                var showGetFreeTrialBtn = _smartFixingResult.UnresolvedItems.Any() || _smartScanResult.AllFindings.Any(i => !i.Ok);
                if (showGetFreeTrialBtn)
                {
                    return _licenseService.GetMainLicense()?.License?.IsPro() != true;
                }

                return false;
            }
        }

        /// <summary>
        /// Banner telemetry is sent only on a false-to-true change; IsMonthlyToYearlyBannerShown is
        /// notified as well because its getter reads IsBeta.
        /// </summary>
        public bool IsBeta
        {
            get { return _isBeta; }
            set
            {
                if (value && !_isBeta) {
                    _telemetryService.ShowBanner(new TelemetryShowBannerArgs { Banner = "betaInformation" });
                }
                SetProperty(ref _isBeta, value, nameof(IsBeta));
                RaisePropertyChanged("IsMonthlyToYearlyBannerShown");
            }
        }

        /// <summary>
        /// The getter hides the banner in beta builds, but the setter still sends telemetry on a
        /// false-to-true change of the stored flag even when beta hides it.
        /// </summary>
        public bool IsMonthlyToYearlyBannerShown {
            get {
                return _isMonthlyToYearlyBannerShown && !IsBeta;
            }
            set {
                if (value && !_isMonthlyToYearlyBannerShown) {
                    _telemetryService.ShowBanner(new TelemetryShowBannerArgs { Banner = "m2y_upsell" });
                }
                SetProperty(ref _isMonthlyToYearlyBannerShown, value, nameof(IsMonthlyToYearlyBannerShown));
            }
        }

        public int SecurityIssuesCount { get { return _securityIssuesCount; } set { SetProperty(ref _securityIssuesCount, value, nameof(SecurityIssuesCount)); } }

        public Severity? SecurityIssuesSeverity { get { return _securityIssuesSeverity; } set { SetProperty(ref _securityIssuesSeverity, value, nameof(SecurityIssuesSeverity)); } }

        public int PrivacyIssuesCount { get { return _privacyIssuesCount; } set { SetProperty(ref _privacyIssuesCount, value, nameof(PrivacyIssuesCount)); } }

        public Severity? PrivacyIssuesSeverity { get { return _privacyIssuesSeverity; } set { SetProperty(ref _privacyIssuesSeverity, value, nameof(PrivacyIssuesSeverity)); } }

        public int PerformanceIssuesCount { get { return _performanceIssuesCount; } set { SetProperty(ref _performanceIssuesCount, value, nameof(PerformanceIssuesCount)); } }

        public Severity? PerformanceIssuesSeverity { get { return _performanceIssuesSeverity; } set { SetProperty(ref _performanceIssuesSeverity, value, nameof(PerformanceIssuesSeverity)); } }

        /// <summary>
        /// Each category setter also notifies FeatureCount and recomputes the description, so
        /// UpdateFeatures runs the description logic three times and the last run wins.
        /// </summary>
        public bool HasPerformanceFeature { get { return _hasPerformanceFeature; } set { SetProperty(ref _hasPerformanceFeature, value, nameof(HasPerformanceFeature));  RaisePropertyChanged("FeatureCount"); UpdateSmartScanDescription(); } }

        public bool HasSecurityFeature { get { return _hasSecurityFeature; } set { SetProperty(ref _hasSecurityFeature, value, nameof(HasSecurityFeature));  RaisePropertyChanged("FeatureCount"); UpdateSmartScanDescription(); } }

        public bool HasPrivacyFeature { get { return _hasPrivacyFeature; } set { SetProperty(ref _hasPrivacyFeature, value, nameof(HasPrivacyFeature)); RaisePropertyChanged("FeatureCount"); UpdateSmartScanDescription(); } }

        /// <summary>
        /// Number of enabled categories, from 0 to 3; it has no backing field and is refreshed
        /// through the notifications raised by the category setters.
        /// </summary>
        public int FeatureCount
        {
            get
            {
                return new[]
                {
                    HasSecurityFeature,
                    HasPerformanceFeature,
                    HasPrivacyFeature
                }.Count(f => f);
            }
        } 

        /// <summary>
        /// The setter stores a resource key and the getter returns its translation.
        /// </summary>
        public string SmartscanDescription { get { return Translation.Translate(_smartscanDescription);
        } set { SetProperty(ref _smartscanDescription, value, nameof(SmartscanDescription)); } }
        
        public string DashboardSmartscanBtnLabel { get { return Translation.Translate(_dashboardSmartscanBtnLabel); } set { SetProperty(ref _dashboardSmartscanBtnLabel, value, nameof(DashboardSmartscanBtnLabel)); } }

        private string DashboardPrivacyTooltipResourceName { get { return "DashboardPrivacyTooltip"; } }
        /// <summary>
        /// Read-only and always built from the same key, so only language-change notifications
        /// refresh it.
        /// </summary>
        public string DashboardPrivacyTooltip { get { return Translation.Translate(DashboardPrivacyTooltipResourceName); } }

        public IStatusBarViewModel SmartScanDashboardStatusBarViewModel
        {
            get { return _statusBar; }
            set { SetProperty(ref _statusBar, value); }
        }
    }
}
