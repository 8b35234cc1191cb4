/*
 * Backs the SmartScan result overview, which sums the visible findings into security, privacy and
 * performance columns and leads on to fixing, category details or the dashboard. The constructor
 * subscribes to the shared ISmartScanResult events, so new findings, exclusions or a selected
 * finding refresh the bindings, update the fix command or open details. Counts, severities and
 * lists are worked out from AllFindings each time they are read, so raising property changes is
 * enough to refresh them. On each show the page also publishes one finding per issue type to the
 * highlighted-findings service. Skipping may show a trial offer and then a feedback prompt before
 * it returns to the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Common.AppCommands;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Models.Feedback;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using Serilog;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [ExportEx]
    [NavigationAttribute(typeof(SmartScanViewModel))]
    public sealed class SmartScanResultOverviewViewModel : ViewModel
    {
        private readonly ISmartScanResult _smartScanResult;
        private readonly IFixingPrerequisite _fixingPrerequisite;
        private readonly IFeedbackFlow _feedbackFlow;
        private readonly IAppCommandsDispatcher _appCommandsDispatcher;
        private readonly INavigationService _navigationService;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SmartScanResultOverviewViewModel>(Component.General);
        private readonly IHighlightedSmartScanFindings _highlightedSmartScanFindings;
        private readonly ISmartScanTrialOffer _trialOffer;

        public SmartScanResultOverviewViewModel
            (
            ISmartScanResult smartScanResult,
            IFixingPrerequisite fixingPrerequisite,
            IFeedbackFlow feedbackFlow,
            IAppCommandsDispatcher appCommandsDispatcher,
            INavigationService navigationService,
            IMainMenuModel mainMenuModel,
            IHighlightedSmartScanFindings highlightedSmartScanFindings,
            IClientWorkingSetTrimService trimService,
            ISmartScanResultDetails details,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            ISmartScanTrialOffer trialOffer,
            ISmartScanSchedulingBarViewModel schedulingBarViewModel
            )
            : base(telemetry, translator, trimService)
        {
            _smartScanResult = smartScanResult;
            _fixingPrerequisite = fixingPrerequisite;
            _feedbackFlow = feedbackFlow;
            _appCommandsDispatcher = appCommandsDispatcher;
            _navigationService = navigationService;
            _mainMenuModel = mainMenuModel;
            _highlightedSmartScanFindings = highlightedSmartScanFindings;
            _trialOffer = trialOffer;
            SchedulingBarViewModel = schedulingBarViewModel;

            // Skip is an AsyncCommand built once here. The other commands come from GetCommand by
            // name.
            SkipBtnCmd = new AsyncCommand(OnSkipRequestedAsync);

            // Lists these property names as language dependent, so translated labels and category
            // lists can be raised again when the language changes.
            LanguageDependentProperties.AddRange(new List<string>()
            {
                "SecurityIssues",
                "PrivacyIssues",
                "PerformanceIssues",
                "BackBtnText"
            });

            // When a finding is selected on the result, its id goes to telemetry, the details view
            // opens with the Overview source, and a manual working-set trim follows.
            _smartScanResult.FindingsSelected += scanFinding =>
            {
                TelemetryService.ButtonClick(string.Format("smart_scan_finding_{0}", scanFinding));
                details.Show(scanFinding, DetailsSource.Overview);
                trimService.ManualTrim();
            };
            // An exclusion change can change FindingsSelectedForFixing, so the can-execute check
            // of FixIssuesBtnCmd runs again.
            _smartScanResult.ExclusionsChanged += () =>
            {
                FixIssuesBtnCmd.UpdateCommand();
            };

            // Every property is computed on read, so one RaiseAllPropertiesChanged refreshes all
            // counts, severities and lists.
            _smartScanResult.FindingsChanged += (sender, args) =>
            {
                RaiseAllPropertiesChanged();
                trimService.ManualTrim();
            };
        }

        public override void OnShowView(object previousViewModel)
        {
            _logger.Verbose("Showing");

            RaiseAllPropertiesChanged();

            // Runs after the property refresh, because the selection may have changed while the
            // page was hidden.
            FixIssuesBtnCmd.UpdateCommand();

            SetFeaturesForPlansPage();
            _logger.Verbose("Shown");

            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            _logger.Verbose("Start hiding");

            // The short name of the next view model is lowercased before the prefix test, so any
            // page whose name starts with "SmartScan", in any case, skips the menu notification.
            if (!ViewModel.GetViewModelShortName(newViewModel?.ToString()).ToLower().StartsWith("smartscan"))
            {
                _mainMenuModel.ShowNotification(Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.Category.SmartScan);
            }

            _logger.Verbose("Hidden");

            base.OnStartHidingView(newViewModel);
        }

        public bool ShowBackBtn
        {
            // True when no finding is both nonzero in Value and visible. All returns true on an
            // empty sequence, so a result with no findings also shows the back button.
            get { return _smartScanResult.AllFindings.All(f => f.Value == 0 || !f.IsVisibleInScanResults); }
        }

        public string BackBtnText
        {
            get { return Translation.Translate("ResultOverviewSkipBtnLabel"); }
        }

        public int SecurityIssuesCount
        {
            get
            {
                // Counts only findings whose State is above None, so it can be smaller than
                // SecurityIssues.Count.
                return SecurityIssues.Count(i => i.State > Severity.None);
            }
        }

        public Severity SecurityIssuesSeverity
        {
            // The guard is needed because Max throws on an empty sequence. An empty category
            // reports None.
            get { return SecurityIssues.Count >= 1 ? SecurityIssues.Max(i => i.State) : Severity.None; }
        }

        public int PrivacyIssuesCount
        {
            get { return PrivacyIssues.Count(i => i.State > Severity.None); }
        }

        public Severity PrivacyIssuesSeverity
        {
            // PrivacyIssues is a deferred query, so this getter runs the filter over AllFindings
            // twice, once for Any and once for Max.
            get { return PrivacyIssues.Any() ? PrivacyIssues.Max(i => i.State) : Severity.None; }
        }

        public int PerformanceIssuesCount
        {
            get { return PerformanceIssues.Count(i => i.State > Severity.None); }
        }

        public Severity PerformanceIssuesSeverity
        {
            get { return PerformanceIssues.Any() ? PerformanceIssues.Max(i => i.State) : Severity.None; }
        }

        public bool HasSecurityIssues
        {
            get { return SecurityIssues.Count > 0; }
        }

        public bool HasPrivacyIssues
        {
            get { return PrivacyIssues.Any(); }
        }

        public bool HasPerformanceIssues
        {
            get { return PerformanceIssues.Any(); }
        }

        public int IssueColumns
        {
            // Counts the categories that have at least one visible finding, from 0 to 3. For
            // example, security and performance findings with no privacy finding give 2.
            get { return new[] { HasSecurityIssues, HasPrivacyIssues, HasPerformanceIssues }.Count(i => i); }
        }

        public List<ScanFindingViewModel> SecurityIssues
        {
            get
            {
                var findings = _smartScanResult.AllFindings;
                // This is the only category turned into a list. Every read queries AllFindings
                // again and writes a verbose log line with the total and the security count.
                var securityFindings = findings.Where(f => f.IssueCategory == IssueCategory.Security && f.IsVisibleInScanResults).ToList();

                _logger.Verbose("SecurityIssues in ResultOverviewVM: {AllFindingsCount}/{FindingsCount}",
                    findings.Count(),
                    securityFindings.Count);

                return securityFindings;
            }
        }

        public IEnumerable<ScanFindingViewModel> PrivacyIssues
        {
            get { return _smartScanResult.AllFindings.Where(f => f.IssueCategory == IssueCategory.Privacy && f.IsVisibleInScanResults); }
        }

        public IEnumerable<ScanFindingViewModel> PerformanceIssues
        {
            get { return _smartScanResult.AllFindings.Where(f => f.IssueCategory == IssueCategory.Performance && f.IsVisibleInScanResults); }
        }
        public ISmartScanSchedulingBarViewModel SchedulingBarViewModel { get; }
        
        private void SetFeaturesForPlansPage()
        {
            // Groups by IssueType and keeps the first finding of each group, so each issue type
            // appears once. It carries that finding's Value and State, with ulong.MaxValue as the
            // last argument.
            var findings = _smartScanResult.AllFindings.
                GroupBy(findingVm => findingVm.IssueType).
                Select(group => group.First()).
                Select(findingVm => new Finding(findingVm.IssueType, findingVm.Value, findingVm.State, ulong.MaxValue));

            _highlightedSmartScanFindings.Set(findings);
        }

        public ICommand BackBtnCmd
        {
            get
            {
                return GetCommand("BackBtnCmd", () =>
                {
                    TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_results_back_to_dashboard" });
                    _navigationService.NavigateToDashboard();
                });
            }
        }

        public ICommand FixIssuesBtnCmd
        {
            get
            {
                return GetCommand("FixIssuesBtnCmd", () =>
                    {
                        TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_fix_issues" });
                        // Same prerequisite flow as the categories page: navigate now if Check
                        // returns true, otherwise only through the callback.
                        if (_fixingPrerequisite.Check(ShowFixingProgress))
                        {
                            ShowFixingProgress();
                        }
                    }, () => _smartScanResult.FindingsSelectedForFixing.Any());
            }
        }

        public ICommand ShowDetailsBtnCmd
        {
            get
            {
                return GetCommand("ShowDetailsBtnCmd", () =>
                {
                    TelemetryService.ButtonClick(new TelemetryButtonClickArgs { ButtonName = "smart_scan_show_details" });
                    // Resets the flag before navigating, so the categories page goes back to this
                    // overview and its Fix takes the prerequisite path rather than the done page's
                    // command.
                    GetViewModel<SmartScanResultCategoriesViewModel>().IsOnDonePage = false;
                    _navigationService.NavigateTo<SmartScanResultCategoriesViewModel>();
                });
            }
        }

        public ICommand SkipBtnCmd { get; }
        internal async Task OnSkipRequestedAsync()
        {
            TelemetryService.ButtonClick(new TelemetryButtonClickArgs{ButtonName = "smart_scan_skip_fixing"});

            // The offer is shown only if it is supported for Results. Any answer other than
            // Proceed ends the skip and leaves the user on this page.
            if (_trialOffer.IsSupported(TrialOfferSource.Results))
            {
                var result = await _trialOffer.ShowTrialOfferAsync(TrialOfferSource.Results);
                if (result != TrialOfferResult.Proceed)
                {
                    return;
                }
            }

            Action showDashboardAction = () => { _navigationService.NavigateToDashboard(); };

            // When feedback is due, the dashboard waits. The first Inactive state after the prompt
            // is dispatched triggers one navigation, and Take(1) stops any more.
            if (_feedbackFlow.IsDueToAskForFeedback)
            {
                await _appCommandsDispatcher.DispatchAsync("ShowFeedbackCommand", FeedbackSource.SmartScan.ToString());
                _feedbackFlow.State.Where(f => f == FeedbackFlowState.Inactive).Take(1).Subscribe(_ => showDashboardAction());
                return;
            }

            // Reached when no feedback is due, or when the offer step was skipped or returned
            // Proceed.
            showDashboardAction();
        }

        private void ShowFixingProgress()
        {
            _navigationService.NavigateTo<SmartScanFixingViewModel>();
        }
    }
}
