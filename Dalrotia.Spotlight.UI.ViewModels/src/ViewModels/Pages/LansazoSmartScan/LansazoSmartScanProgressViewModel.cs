/*
 * Runs the multi-step smart scan page. It asks the scanner service for one scan that covers the
 * issue types of every step, and it collects each type's findings in _finishedScans as the service
 * raises events. A 200 ms periodic timer then walks through the steps and their scans and sets
 * each step's state from those findings. When a step has issues, the timer stops and the results
 * stay on screen until Fix, Skip or Next calls NextStep. Cancelling or closing the window goes
 * through a confirmation dialog, and a subject closes the main window once all three close
 * conditions have occurred. The _scanFlowInitialized flag makes InitializeScanFlow and
 * FinalizeScanFlow run once per flow.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper.UserRegistration;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
using DryIocAttributes;
using Prism.Commands;
using Prism.Events;
using Serilog;
using ModalDialogResult = Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResult;
using ModalDialogResultEventArgs = Dalrotia.Spotlight.UI.Common.EventArgs.ModalDialogResultEventArgs;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx, Navigation(typeof(SmartScanViewModel))]
    public partial class LansazoSmartScanProgressViewModel : ViewModel
    {

        /// <summary>
        /// The conditions that must each occur, in any order, before the main window closes.
        /// EnableCloseWindowConfirmation takes as many distinct values as this enum has members.
        /// </summary>
        private enum CloseWindowCondition
        {
            CloseWindowRequested,
            ScannersStopped,
            ScanFlowFinished
        }

        /// <summary>
        /// Tick interval of the flow timer that drives UpdateScanFlow.
        /// </summary>
        private static readonly TimeSpan FlowTimerInterval = TimeSpan.FromMilliseconds(200);
        private readonly ILogger _logger = LoggerFactory.GetLogger<LansazoSmartScanProgressViewModel>();
        private readonly ISmartScannerServiceClient _scannerServiceClient;
        private readonly IProcessAccess _processAccess;
        private readonly ILansazoScanStepProvider _scanStepProvider;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IPeriodicTimer _flowTimer;
        private readonly ITaskRunner _taskRunner;
        private readonly IScanProgress _scanProgress;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMainWindowModel _mainWindowModel;
        private readonly IMessageBox _messageBox;
        private readonly CancelSmartScanDialogViewModel _cancelSmartScanDialog;
        private readonly INavigationService _navigationService;
        private readonly ICurrentUserSettings _settings;
        private readonly LansazoSmartScanResultCategoriesViewModel _resultCategoriesViewModel;
        private readonly IFixResults _fixResults;
        private readonly ILansazoUpsellFlow _upsellFlow;
        private readonly IUiThreadDispatcher _dispatcher;
        private readonly IFactory<ISmartScannerServiceClient, IMalwareScanProgressProvider> _malwareScanProgressProviderFactory;
        private readonly CancelWindowCloseStrategy _windowCloseStrategy;
        private bool _scanFlowInitialized;
        /// <summary>
        /// Findings per issue type, written by the service event handlers and read on every timer
        /// tick. A key that is present means that type's scan has finished, even when its list is
        /// empty.
        /// </summary>
        private readonly ConcurrentDictionary<IssueType, List<Finding>> _finishedScans = new ConcurrentDictionary<IssueType, List<Finding>>();
        private bool _isScanning;
        private bool _isCancelling;
        private bool _isResolving;
        /// <summary>
        /// Starts signalled. StartScan resets it after a successful start and OnScanFinished sets
        /// it again. OnResolvingIssues waits on it, so resolving waits for a running scan.
        /// </summary>
        private readonly ManualResetEvent _isScanningIdleEvent = new ManualResetEvent(true);
        /// <summary>
        /// Assigning a new subscription disposes the previous one, so only one last-item feed is
        /// active at a time.
        /// </summary>
        private readonly SerialDisposable _lastMalwareItemScannedSubscription = new SerialDisposable();
        private SubscriptionToken _closeWindowSubscriptionToken;
        private Subject<CloseWindowCondition> _closeWindowConditions;
        private IDisposable _closeWindowSubscription;
        private int _currentScanIndex;
        private IMalwareScanProgressProvider _malwareScanProgressProvider;
        /// <summary>
        /// Stays null until CancelConfirmationNeeded first reads the setting, then caches the
        /// value.
        /// </summary>
        private bool? _cancelConfirmationNeeded;

        /// <summary>
        /// One entry per issue type of the current step, rebuilt by BuildResult each time issues
        /// are shown. Fix and ProceedFixAdvanced read it to pick the types to resolve.
        /// </summary>
        public List<ScanResult> StepIssues { get; internal set; } = new List<ScanResult>();

        /// <summary>
        /// Subscribes to the service, resolver, upsell and fix-remaining events once for the life
        /// of the instance. Scanning itself starts later, from OnShowView.
        /// </summary>
        public LansazoSmartScanProgressViewModel(ISmartScannerServiceClient scannerServiceClient, IProcessAccess processAccess, ILansazoScanStepProvider scanStepProvider, IMainMenuModel mainMenuModel, IPeriodicTimer periodicTimer, ITaskRunner taskRunner, IScanProgress scanProgress, IEventAggregator eventAggregator, IMainWindowModel mainWindowModel, IMessageBox messageBox, CancelSmartScanDialogViewModel cancelSmartScanDialog, INavigationService navigationService, ICurrentUserSettings settings, LansazoSmartScanResultCategoriesViewModel resultCategoriesViewModel, IIssuesResolver issuesResolver, IFixResults fixResults, ILansazoUpsellFlow upsellFlow, IRemainingIssuesHandling fixRemaining,
            IUiThreadDispatcher dispatcher, IFactory<ISmartScannerServiceClient, IMalwareScanProgressProvider> malwareScanProgressProviderFactory, ILansazoSmartScanContext lansazoSmartScanContext)
        {
            _scannerServiceClient = scannerServiceClient;
            _processAccess = processAccess;
            _scanStepProvider = scanStepProvider;
            _mainMenuModel = mainMenuModel;
            _taskRunner = taskRunner;
            _scanProgress = scanProgress;
            _eventAggregator = eventAggregator;
            _mainWindowModel = mainWindowModel;
            _messageBox = messageBox;
            _cancelSmartScanDialog = cancelSmartScanDialog;
            _navigationService = navigationService;
            _resultCategoriesViewModel = resultCategoriesViewModel;
            _malwareScanProgressProviderFactory = malwareScanProgressProviderFactory;
            LansazoSmartScanContext = lansazoSmartScanContext;
            _settings = settings;

            _flowTimer = periodicTimer;
            _flowTimer.Elapsed += UpdateScanFlow;

            issuesResolver.ResolveStarted += OnResolvingIssues;
            issuesResolver.ResolveFinished += OnResolveFinished;

            _fixResults = fixResults;
            _upsellFlow = upsellFlow;
            _dispatcher = dispatcher;
            _upsellFlow.ShowDetails += UpdateAdvancedIssues;

            _scannerServiceClient.ScanStepFinished += OnScanStepFinished;
            _scannerServiceClient.ScanStarted += OnScanStarted;
            _scannerServiceClient.ScanFinished += OnScanFinished;

            fixRemaining.ProceedFixRemaining += ProceedFixAdvanced;

            // Pushed onto the main window while a flow runs. HandleCloseWindow compares the
            // closing event's publisher with this instance to react only to closes routed through
            // it.
            _windowCloseStrategy = new CancelWindowCloseStrategy(eventAggregator, "window_close");

            // Initial list only; InitializeScanFlow clears and refills it at the start of each
            // flow.
            Steps = new ObservableCollection<ScanStep>(scanStepProvider.GetAvailableSteps());

            FixCommand = new DelegateCommand(Fix);
            SkipCommand = new DelegateCommand(Skip);
            // Cancel is disabled while a cancellation is in progress. The IsScanning and
            // IsCancelling setters call UpdateCommand so this predicate is checked again.
            CancelCommand = new DelegateCommand(Cancel, () => !IsCancelling);
            NextCommand = new DelegateCommand(Next);

            // Marks ActionButtonText for a new change notification when the language changes.
            LanguageDependentProperties.Add(nameof(ActionButtonText));
        }

        public ILansazoSmartScanContext LansazoSmartScanContext { get; }
        public ICommand FixCommand { get; }
        public ICommand SkipCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand NextCommand { get; }

        public ObservableCollection<ScanStep> Steps { get; }

        /// <summary>
        /// Indexes the current step's scans with _currentScanIndex, which is reset to 0 whenever a
        /// step starts.
        /// </summary>
        public ScanInfo CurrentScan => CurrentStep.Scans[_currentScanIndex];

        public ScanStep CurrentStep => _scanStepProvider.GetCurrentStep();

        public string ProgressText => $"{_scanProgress.Percent}%";

        public string LastItemScanned { get; internal set; }

        /// <summary>
        /// True only on the malware step and only after the progress feed has delivered a non-empty
        /// item.
        /// </summary>
        public bool ShouldShowLastItemScanned => CurrentStep.ScanStepType == LansazoScanStepType.Malware && !string.IsNullOrEmpty(LastItemScanned);

        public object ResultsDataContext => _resultCategoriesViewModel;

        /// <summary>
        /// On the advanced step, shows resolve-all text for a paid flow and enable-all text
        /// otherwise. Every other step shows fix-and-continue text.
        /// </summary>
        public string ActionButtonText => Translation.Translate(_scanStepProvider.GetCurrentStep().ScanStepType == LansazoScanStepType.Advanced ? LansazoSmartScanContext.IsPaidLicenseFlow() ? "LansazoSmartScanResolveAll" : "LansazoSmartScanEnableAll" : "LansazoSmartScanFixAndContinue");

        /// <summary>
        /// Listens for license changes only while the view is shown. Because InitializeScanFlow
        /// returns early once initialized, coming back to this view keeps the running flow.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _mainMenuModel.SetMenuState(MenuState.Scan);

            LansazoSmartScanContext.LicenseChanged += OnLicenseChanged;

            InitializeScanFlow();

            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Pairs with the subscription made in OnShowView.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            LansazoSmartScanContext.LicenseChanged -= OnLicenseChanged;
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Step texts are localized per step, so each step refreshes its own text.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            Steps.ForEach(s => s.RefreshLoc());
        }

        /// <summary>
        /// Releases the close-window wiring and the malware progress objects only on explicit
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
            {
                return;
            }

            _closeWindowSubscriptionToken?.Dispose();
            _closeWindowConditions?.Dispose();
            _closeWindowSubscription?.Dispose();
            _lastMalwareItemScannedSubscription?.Dispose();
            _malwareScanProgressProvider?.Dispose();
        }

        /// <summary>
        /// Resets the flags, the step provider, the findings, the fix results and the context. It
        /// then rebuilds Steps, hooks window closing, starts the timer and requests the scan on a
        /// pool thread. The flag set at the end makes further calls no-ops until FinalizeScanFlow
        /// clears it.
        /// </summary>
        private void InitializeScanFlow()
        {
            if (_scanFlowInitialized)
            {
                return; // Preserve the modified data if we are navigating between scan steps
            }

            // These go through the setters so the Cancel command's enabled state is refreshed.
            IsScanning = false;
            IsCancelling = false;
            _scanStepProvider.Reset();
            _currentScanIndex = 0;
            _finishedScans.Clear();

            _fixResults.Reset();
            LansazoSmartScanContext.Initialize();

            Steps.Clear();
            Steps.AddRange(_scanStepProvider.GetAvailableSteps());
            // Must follow the rebuild of Steps, since it edits the ScanInfo objects just added.
            AdjustJunkScanLocId(LansazoSmartScanContext.IsPaidLicenseFlow());

            RaisePropertyChanged(nameof(CurrentScan));
            RaisePropertyChanged(nameof(CurrentStep));
            RaisePropertyChanged(nameof(ProgressText));
            RaisePropertyChanged(nameof(ActionButtonText));

            // Hooked before the scan starts, so a window close during scanning is intercepted.
            EnableCloseWindowConfirmation();

            _flowTimer.Start(FlowTimerInterval);
            // StartScan calls the service synchronously, so it runs off the calling thread.
            _taskRunner.StartOnThreadPoolThread(StartScan);

            CreateMalwareScanProgressProvider();

            _scanFlowInitialized = true;
        }

        /// <summary>
        /// Runs on every timer tick. The first tick of a step moves it from Unknown to Scanning and
        /// starts progress for scan 0. Later ticks wait until progress is no longer busy. On the
        /// last scan of a step, the step is judged: with issues the timer stops and results are
        /// shown; without issues the flow moves to the next step or ends. Otherwise the index moves
        /// to the next scan of the same step.
        /// </summary>
        private void UpdateScanFlow(object sender, EventArgs e)
        {
            if (CurrentStep.State == ScanStepState.Unknown)
            {
                CurrentStep.State = ScanStepState.Scanning;
                _currentScanIndex = 0;
                StartStepProgress();
            }

            // Raised on every tick because the provider and progress objects do not notify this
            // view model themselves.
            RaisePropertyChanged(nameof(CurrentScan));
            RaisePropertyChanged(nameof(CurrentStep));
            RaisePropertyChanged(nameof(ProgressText));
            RaisePropertyChanged(nameof(LastItemScanned));
            RaisePropertyChanged(nameof(ShouldShowLastItemScanned));

            if (CurrentStep.State != ScanStepState.Scanning)
            {
                return;
            }

            // Wait until the progress started by StartStepProgress reports that it is done.
            if (_scanProgress.IsBusy)
            {
                return;
            }


            if (IsLastScan())
            {
                GetIssues(out var hasIssues, out var hasCriticalIssues);
                if (hasIssues)
                {
                    // A step with issues gets a risk state, except the final advanced step in a
                    // free flow, which shows Unavailable.
                    if (!IsLastStep() || LansazoSmartScanContext.IsPaidLicenseFlow())
                    {
                        // The malware step shows Infected. Any other step shows HighRisk if a
                        // remaining finding has High severity, and Risk otherwise.
                        CurrentStep.State = CurrentStep.ScanStepType == LansazoScanStepType.Malware ? ScanStepState.Infected : hasCriticalIssues ? ScanStepState.HighRisk : ScanStepState.Risk;
                    }
                    else
                    {
                        CurrentStep.State = ScanStepState.Unavailable;
                    }

                    ShowIssues();
                    // The flow pauses here. Fix, Skip and Next on non-final steps go through
                    // NextStep, which starts the timer again.
                    _flowTimer.Stop();
                    return;
                }

                CurrentStep.State = ScanStepState.Good;
                // Passes JunkFiles as the second argument only on a paid flow, and an empty array
                // otherwise.
                _fixResults.Update(CurrentStep, LansazoSmartScanContext.IsPaidLicenseFlow() ? new[] { IssueType.JunkFiles } : Enumerable.Empty<IssueType>().ToArray());
                if (IsLastStep())
                {
                    FinalizeScanFlow();
                    // Runs from the timer's Elapsed event, so the navigation is marshalled through
                    // the dispatcher.
                    _dispatcher.Invoke(() => { _navigationService.NavigateTo<LansazoSmartScanFixedViewModel>(); });
                }
                else
                {
                    NextStep();
                }
                return;
            }

            // More scans remain in this step, so progress starts for the next one.
            _currentScanIndex++;

            if (!IsLastStep())
            {
                StartStepProgress();
                RaisePropertyChanged(nameof(ProgressText));
            }
            else
            {
                // On the advanced step, moving past a non-last scan ends the flow here, without
                // judging issues.
                FinalizeScanFlow();
            }
        }

        /// <summary>
        /// Has effect only once per flow: it stops the timer, asks the service to stop a running
        /// scan and removes the close hooks. It also switches off future cancel confirmations and
        /// clears the flag so the next OnShowView starts afresh.
        /// </summary>
        private void FinalizeScanFlow()
        {
            if (!_scanFlowInitialized)
            {
                return;
            }

            _flowTimer.Stop();
            StopScanIfStillRunning();
            DisableCloseWindowConfirmation();
            ResetCancelConfirmation();
            _scanFlowInitialized = false;
        }

        /// <summary>
        /// Chooses what keeps progress busy. On the last step that is a running scan or resolve.
        /// Elsewhere it is any of the current scan's issue types still missing from _finishedScans.
        /// For example, a scan covering RegistryIssues and StartupIssues stays busy until both keys
        /// are stored.
        /// </summary>
        private void StartStepProgress()
        {
            Func<bool> isBusy;

            if (IsLastStep())
            {
                // The last step does not call the scan service, so keep checking
                // until all fix operations have completed.
                isBusy = () => _isScanning || _isResolving;
            }
            else
            {
                isBusy = () => !CurrentScan.IssueTypes.All(_finishedScans.ContainsKey);
            }

            _scanProgress.Start(CurrentScan.ProgressConfiguration, isBusy);

            // Only the malware step shows the last scanned item.
            if (CurrentStep.ScanStepType == LansazoScanStepType.Malware)
            {
                SubscribeForLastMalwareItemScanned();
            }
        }

        /// <summary>
        /// Advances the provider and restarts the timer, which was stopped when issues were shown.
        /// The properties are raised because the provider does not notify this view model.
        /// </summary>
        private void NextStep()
        {
            _currentScanIndex = 0;
            _scanStepProvider.NextStep();
            _flowTimer.Start(FlowTimerInterval);

            RaisePropertyChanged(nameof(CurrentScan));
            RaisePropertyChanged(nameof(CurrentStep));
            RaisePropertyChanged(nameof(ProgressText));
            RaisePropertyChanged(nameof(ActionButtonText));
        }

        /// <summary>
        /// The advanced step is treated as the final step throughout this class.
        /// </summary>
        private bool IsLastStep()
        {
            return CurrentStep.ScanStepType == LansazoScanStepType.Advanced;
        }

        /// <summary>
        /// Sets hasIssues if any issue type of the current step has a finding left after filtering,
        /// and hasCriticalIssues if one of those has High severity. ToDictionary copies only the
        /// map, so RemoveAll below also shortens the lists stored in _finishedScans. For example,
        /// on a free flow a finding with Value 5 and FreeValue 0 is removed and does not count.
        /// </summary>
        private void GetIssues(out bool hasIssues, out bool hasCriticalIssues)
        {
            var issuesForStep = CurrentStep.Scans.Select(s => s.IssueTypes.ToList()).ToList();
            var finishedScans = _finishedScans.ToDictionary(entry => entry.Key, entry => entry.Value);

            if (IsLastStep())
            {
                // Outside a flow that was free, JunkFiles is left out of the last step's issue
                // types.
                if (!LansazoSmartScanContext.WasFreeLicenseFlow())
                {
                    issuesForStep.ForEach(issueTypes => { issueTypes.RemoveAll(issueType => issueType == IssueType.JunkFiles); });
                }

                if (LansazoSmartScanContext.IsPaidLicenseFlow())
                {
                    // On a paid flow, the last step drops zero-Value findings of every stored
                    // issue type.
                    finishedScans.ForEach(scan => { scan.Value.RemoveAll(f => f.Value == 0); });
                }
            }

            if (!IsLastStep())
            {
                var freeOnly = !LansazoSmartScanContext.IsPaidLicenseFlow();
                issuesForStep.ForEach(issueTypes =>
                {
                    issueTypes.ForEach(issueType =>
                    {
                        if (finishedScans.ContainsKey(issueType))
                        {
                            // Earlier steps drop findings whose relevant value is zero: FreeValue
                            // on a free flow, Value on a paid flow.
                            finishedScans[issueType].RemoveAll(f => (freeOnly ? f.FreeValue : f.Value) == 0);
                        }
                    });
                });
            }

            hasIssues = issuesForStep.Any(issueTypes => issueTypes.Any(issueType => finishedScans.ContainsKey(issueType) && finishedScans[issueType].Any()));
            hasCriticalIssues = hasIssues && issuesForStep.Any(issueTypes => issueTypes.Any(issueType => finishedScans.ContainsKey(issueType) && finishedScans[issueType].Any() && finishedScans[issueType].Any(s => s.Severity == Severity.High)));
        }

        /// <summary>
        /// The category view model is set up for the step type before the results are built.
        /// </summary>
        private void ShowIssues()
        {
            _resultCategoriesViewModel.Initialize(CurrentStep.ScanStepType);
            BuildResult();
            RaisePropertyChanged(nameof(StepIssues));
        }

        /// <summary>
        /// Makes one ScanResult per issue type of the current step, fetching the details from the
        /// service synchronously. An issue type listed in two scans of the step yields two entries.
        /// </summary>
        private void BuildResult()
        {
            var stepIssues = CurrentStep.Scans.SelectMany(x => x.IssueTypes).ToList();
            var isFreeLicense = LansazoSmartScanContext.WasFreeLicenseFlow();
            StepIssues = new List<ScanResult>();
            foreach (var issueType in stepIssues)
            {
                StepIssues.Add(new ScanResult(issueType, GetIssueDetails(issueType, isFreeLicense)));
            }
        }

        /// <summary>
        /// Ignores events with no findings list. For each reported type, it stores only the
        /// findings of that type and replaces any earlier entry. A type with no matching finding
        /// gets an empty list, which still marks it as finished.
        /// </summary>
        private void OnScanStepFinished(object sender, SmartScannerScanStepFinishedArgs e)
        {
            if (e.Findings == null)
            {
                return;
            }

            foreach (var issueType in e.IssueTypes)
            {
                _logger.Debug("OnScanFinished: {IssueType} ({Result}) = {Findings}", issueType, e.OperationResult, e.Findings.Any());
                _finishedScans[issueType] = e.Findings.Where(x => x.IssueType == issueType).ToList();
            }

            UpdateFindings(e.IssueTypes, e.Findings);
        }

        /// <summary>
        /// Sends findings to the context once per issue type. A finding whose relevant value is
        /// zero is passed with Severity None. For example, on a free flow, Value 3, FreeValue 0 and
        /// High become Severity None. A type with no finding of its own gets one placeholder: value
        /// 0, Severity None and FreeValue ulong.MaxValue.
        /// </summary>
        private void UpdateFindings(List<IssueType> issueTypes, List<Finding> findings)
        {
            var freeOnly = LansazoSmartScanContext.WasFreeLicenseFlow();

            findings.ForEach(f => Logger.Information("Progress Update Findings: {IssueType} {Value} {FreeValue} {Severity} -> {Severity1}", f.IssueType, f.Value, f.FreeValue, f.Severity, (freeOnly ? f.FreeValue : f.Value) == 0 ? Severity.None : f.Severity));

            foreach (var issueType in issueTypes)
            {
                LansazoSmartScanContext.UpdateFindings(findings.Any(finding => finding.IssueType == issueType) ? findings
                    .Select(f => new Finding(f.IssueType, f.Value, (freeOnly ? f.FreeValue : f.Value) == 0 ? Severity.None : f.Severity, f.FreeValue)) : new[] { new Finding(issueType, 0, Severity.None, ulong.MaxValue) });
            }

            // Records every reported finding in the fix results under the Skipped state, with
            // restart-required false.
            _fixResults.Update(ScanStepState.Skipped, findings, false, freeOnly);
        }

        /// <summary>
        /// The setter refreshes the Cancel command, which depends on the scan and cancel flags.
        /// </summary>
        private bool IsScanning
        {
            get
            {
                return _isScanning;
            }

            set
            {
                _isScanning = value;
                CancelCommand?.UpdateCommand();
            }
        }

        private bool IsCancelling
        {
            get
            {
                return _isCancelling;
            }

            set
            {
                _isCancelling = value;
                CancelCommand?.UpdateCommand();
            }
        }
        private void OnScanStarted(object sender, DefaultArgs e)
        {
            IsScanning = true;
        }

        /// <summary>
        /// Signals the idle event first so a waiting OnResolvingIssues is released. If a scan was
        /// running, each type still missing gets an empty list so the busy checks in
        /// StartStepProgress can end. A cancel in progress also finalizes the flow and goes to the
        /// dashboard.
        /// </summary>
        private void OnScanFinished(object sender, SmartScannerScanFinishedArgs e)
        {
            _isScanningIdleEvent.Set();

            if (IsScanning)
            {
                foreach (var issueType in GetIssueTypes())
                {
                    if (!_finishedScans.ContainsKey(issueType))
                    {
                        _logger.Warning("Scan finished but no results for {IssueType}", issueType);
                        _finishedScans[issueType] = new List<Finding>();
                    }
                }
            }

            if (IsCancelling)
            {
                _logger.Debug("Scan was cancelled, navigating back to dashboard");
                FinalizeScanFlow();
                ShowDashboardAsync();
            }

            IsScanning = false;
        }

        /// <summary>
        /// Clears _isResolving so the last step's busy check can end. During an advanced resolve,
        /// it records the non-zero resolved items, leaving JunkFiles out unless the flow was free,
        /// then marks the step Fixed and navigates on the UI thread. Otherwise it records the fixes
        /// with the free-license flag and stays on the page.
        /// </summary>
        private void OnResolveFinished(object sender, SmartScannerResolveFinishedArgs e)
        {
            _isResolving = false;
            e.ResolvedItems.ForEach(f => Logger.Debug("OnResolveFinished: {IssueType} = {Value}", f.IssueType, f.Value));

            if (CurrentStep.ScanStepType == LansazoScanStepType.Advanced && LansazoSmartScanContext.IsResolvingAdvanced)
            {
                _fixResults.Update(ScanStepState.Fixed, e.ResolvedItems.Where(i => i.Value != 0), e.RestartRequired, LansazoSmartScanContext.WasFreeLicenseFlow()
                    ? Enumerable.Empty<IssueType>().ToArray()
                    : new[] { IssueType.JunkFiles }, false);

                _dispatcher.Invoke(() =>
                {
                    CurrentStep.State = ScanStepState.Fixed;
                    LansazoSmartScanContext.IsResolvingAdvanced = false;
                    _navigationService.NavigateTo<LansazoSmartScanFixedViewModel>();
                });

                return;
            }

            bool freeLicense = !LansazoSmartScanContext.IsPaidLicenseFlow();
            _fixResults.Update(ScanStepState.Fixed, e.ResolvedItems.Where(i => i.Value != 0), e.RestartRequired, freeLicense);
        }

        /// <summary>
        /// Every distinct issue type across all steps; one service scan is started for all of them.
        /// </summary>
        private IEnumerable<IssueType> GetIssueTypes()
        {
            return Steps.SelectMany(step => step.Scans).SelectMany(scan => scan.IssueTypes).Distinct();
        }

        /// <summary>
        /// Fetches the typed details from the service and exposes them through the shared detail
        /// interface.
        /// </summary>
        private IEnumerable<IIssueDetail> GetDetails<T>(IssueType issueType, bool freeOnly) where T : class, IIssueDetail
        {
            var getDetailsArgs = new SmartScannerGetDetailsArgs { IssueType = issueType, FreeOnly = freeOnly };
            return _scannerServiceClient.GetDetails<T>(getDetailsArgs).IssueDetails.Select(r => (IIssueDetail)r);
        }

        /// <summary>
        /// Maps each issue type to its detail class. Any other type throws ArgumentException, which
        /// reaches BuildResult.
        /// </summary>
        private IEnumerable<IIssueDetail> GetIssueDetails(IssueType issueType, bool freeOnly)
        {
            switch (issueType)
            {
                case IssueType.BrowserCookies:
                    return GetDetails<BrowserCookiesDetail>(issueType, freeOnly);
                case IssueType.JunkFiles:
                    return GetDetails<JunkFilesIssueDetail>(issueType, freeOnly);
                case IssueType.Malware:
                    return GetDetails<MalwareIssueDetail>(issueType, freeOnly);
                case IssueType.OutdatedSoftware:
                    return GetDetails<OutdatedSoftwareIssueDetail>(issueType, freeOnly);
                case IssueType.PrivacySettings:
                    return GetDetails<PrivacySettingsIssueDetail>(issueType, freeOnly);
                case IssueType.RegistryIssues:
                    return GetDetails<RegistryEntriesIssueDetail>(issueType, freeOnly);
                case IssueType.StartupIssues:
                    return GetDetails<StartupEntriesIssueDetail>(issueType, freeOnly);
                case IssueType.UnsecureWifi:
                    return GetDetails<UnsecureWifi>(issueType, freeOnly);
                case IssueType.BrowserCredentials:
                    return GetDetails<PasswordManagerCredentialIssueDetail>(issueType, freeOnly);
                case IssueType.IdentityAssistantInactive:
                    return GetDetails<IdentityAssistantInactiveIssueDetail>(issueType, freeOnly);
                default:
                    throw new ArgumentException($"No matching IssueDetail type for {issueType}");
            }
        }

        /// <summary>
        /// Runs on a pool thread. It refuses to start while a scan runs, or after a cancel that
        /// came before the start, and sends the current process's session id. IsScanning is set
        /// later by the ScanStarted event, not here. A failed start ends the flow and opens the
        /// error page.
        /// </summary>
        private void StartScan()
        {
            if (IsScanning)
            {
                _logger.Warning("A scan is already running");
                return;
            }

            int sessionId;
            // The process object is disposed as soon as its session id is read.
            using (var process = _processAccess.GetCurrentProcess())
            {
                sessionId = process.SessionId;
            }

            if (IsCancelling)
            {
                _logger.Warning("Cannot start a cancelled scan");
                return;
            }

            var response = _scannerServiceClient.StartScan(new SmartScannerStartScanArgs
            {
                SessionId = sessionId,
                IssueTypes = GetIssueTypes().ToList()
            });

            if (response.Response != EResponse.Success)
            {
                _logger.Error("SmartScannerServiceClient.StartScan returned: {Response}", response.Response);
                ShowError();
            }
            else
            {
                _isScanningIdleEvent.Reset();
            }
        }

        /// <summary>
        /// The name joins the action and the lower-cased step type; for example, "skip" on the
        /// Malware step gives lansazo_smart_scan_skip_malware.
        /// </summary>
        private void SendClickTelemetry(string name)
        {
            TelemetryService.ButtonClick("lansazo_smart_scan_" + name + "_" + CurrentStep.ScanStepType.ToString().ToLower());
        }

        /// <summary>
        /// Skipping the advanced step ends the flow and opens the fixed page. Skipping any other
        /// step records it and moves on.
        /// </summary>
        private void Skip()
        {
            SendClickTelemetry("skip");
            CurrentStep.State = ScanStepState.Skipped;
            if (CurrentStep.ScanStepType == LansazoScanStepType.Advanced)
            {
                _fixResults.Update(CurrentStep, LansazoSmartScanContext.WasFreeLicenseFlow() ? Enumerable.Empty<IssueType>().ToArray() : new[] { IssueType.JunkFiles });
                FinalizeScanFlow();
                _navigationService.NavigateTo<LansazoSmartScanFixedViewModel>();
                return;
            }

            _fixResults.Update(CurrentStep);
            NextStep();
        }

        /// <summary>
        /// Moves on without changing the current step's state.
        /// </summary>
        private void Next()
        {
            SendClickTelemetry("next");
            NextStep();
        }

        /// <summary>
        /// Can run on the pool thread used by StartScan, so navigation goes through the UI
        /// dispatcher.
        /// </summary>
        private void ShowError()
        {
            FinalizeScanFlow();
            UiThreadDispatcher.Invoke(() => _navigationService.NavigateTo<LansazoSmartScanErrorViewModel>());
        }

        /// <summary>
        /// Schedules the dashboard navigation so the caller does not wait for the UI thread.
        /// </summary>
        private void ShowDashboardAsync()
        {
            _taskRunner.RunOnThreadPoolThread(() =>
            {
                UiThreadDispatcher.Invoke(_navigationService.NavigateToDashboard);
            });
        }

        /// <summary>
        /// Marks resolving first, so the last step's busy check sees it, then blocks the thread
        /// that raised ResolveStarted. It waits until the scan finishes or five minutes pass; it
        /// returns at once if no scan was started.
        /// </summary>
        private void OnResolvingIssues(object sender, EventArgs e)
        {
            _isResolving = true;
            _isScanningIdleEvent.WaitOne(TimeSpan.FromMinutes(5));
        }

        #region Cancel Scan

        /// <summary>
        /// Reads the setting once, defaulting to true, and asks for confirmation only while a flow
        /// is initialized.
        /// </summary>
        private bool CancelConfirmationNeeded
        {
            get
            {
                if (_cancelConfirmationNeeded == null)
                {
                    _cancelConfirmationNeeded = _settings.Read(SettingsSections.GeneralConfiguration, "ShowCancelConfirmation", true);
                }

                return (_cancelConfirmationNeeded.Value && _scanFlowInitialized);
            }
        }

        /// <summary>
        /// Runs on each FinalizeScanFlow, so after the first finished flow the setting is stored as
        /// false and later cancels skip the dialog. The write is skipped when the cached value is
        /// already false.
        /// </summary>
        private void ResetCancelConfirmation()
        {
            if (_cancelConfirmationNeeded == null || _cancelConfirmationNeeded.Value)
            {
                _cancelConfirmationNeeded = false;
                _settings.Write(SettingsSections.GeneralConfiguration, "ShowCancelConfirmation", false);
            }
        }

        /// <summary>
        /// Shows the confirmation dialog when needed; otherwise cancels at once.
        /// </summary>
        private void Cancel()
        {
            if (CancelConfirmationNeeded)
            {
                _messageBox.Show(_cancelSmartScanDialog, OnCancelSmartScanConfirmed);
            }
            else
            {
                CancelScan();
            }
        }

        private void OnCancelSmartScanConfirmed(ModalDialogResultEventArgs args)
        {
            if (args.Result == ModalDialogResult.Ok)
            {
                CancelScan();
            }
        }

        /// <summary>
        /// Asks the service only while a scan runs. A null response is logged as an error as well.
        /// </summary>
        private void CancelScanInService()
        {
            if (IsScanning)
            {
                var response = _scannerServiceClient.CancelScan();
                if (response?.Response != EResponse.Success)
                {
                    _logger.Error("SmartScannerServiceClient.CancelScan returned: {Response}", response?.Response);
                }
            }
        }

        /// <summary>
        /// Used when a flow ends with the scan still running. Setting IsCancelling sends the later
        /// ScanFinished event down the cancel path in OnScanFinished.
        /// </summary>
        private void StopScanIfStillRunning()
        {
            if (!IsScanning || IsCancelling)
            {
                return;
            }

            IsCancelling = true;

            _logger.Information("Stopping scan");

            _taskRunner.RunOnThreadPoolThread(() =>
            {
                CancelScanInService();
            });
        }

        /// <summary>
        /// The guard makes repeated cancels no-ops. The service call runs on a pool thread. If the
        /// scan has already stopped, this finalizes and shows the dashboard; otherwise
        /// OnScanFinished does so when the scan ends.
        /// </summary>
        private void CancelScan()
        {
            if (IsCancelling)
            {
                return;
            }

            IsCancelling = true;

            _logger.Information("Cancelling scan");
            SendClickTelemetry("cancel");

            _taskRunner.RunOnThreadPoolThread(() =>
            {
                CancelScanInService();

                // One of the three close conditions; the window closes only once
                // CloseWindowRequested and ScanFlowFinished have also been seen.
                _closeWindowConditions.OnNext(CloseWindowCondition.ScannersStopped);

                if (!IsScanning)
                {
                    FinalizeScanFlow();
                    ShowDashboardAsync();
                }
            });
        }

        #endregion Cancel Scan

        #region Fix

        /// <summary>
        /// On the advanced step, the flow is finalized before a paid resolve or the upsell starts.
        /// On other steps, the types with findings are resolved and the flow moves on without
        /// waiting for the result.
        /// </summary>
        private void Fix()
        {
            if (CurrentStep.ScanStepType == LansazoScanStepType.Advanced)
            {
                SendClickTelemetry(LansazoSmartScanContext.IsPaidLicenseFlow() ? "fix" : "enable");

                FinalizeScanFlow();

                FixAdvanced();

                return;
            }

            SendClickTelemetry("fix");
            CurrentStep.State = ScanStepState.Fixed;
            LansazoSmartScanContext.Resolve(StepIssues.Where(result => result.HasFindings).Select(result => result.Type).ToArray());
            NextStep();
        }

        private void FixAdvanced()
        {
            if (LansazoSmartScanContext.IsPaidLicenseFlow())
            {
                ProceedFixAdvanced();
            }
            else
            {
                _upsellFlow.RunAsync();
            }
        }

        /// <summary>
        /// Handler for the upsell flow's ShowDetails. It judges the advanced step's issues again
        /// and refreshes the button text and results.
        /// </summary>
        private void UpdateAdvancedIssues()
        {
            if (CurrentStep.ScanStepType != LansazoScanStepType.Advanced)
            {
                return;
            }

            GetIssues(out _, out var hasCritical);
            CurrentStep.State = LansazoSmartScanContext.IsPaidLicenseFlow() ? (hasCritical ? ScanStepState.HighRisk : ScanStepState.Risk) : ScanStepState.Unavailable;
            RaisePropertyChanged(nameof(ActionButtonText));
            ShowIssues();
        }

        /// <summary>
        /// IsResolvingAdvanced tells OnResolveFinished to finish the advanced step. JunkFiles is
        /// left out of the resolve unless the flow was free.
        /// </summary>
        private void ProceedFixAdvanced()
        {
            CurrentStep.State = ScanStepState.Fixing;
            LansazoSmartScanContext.IsResolvingAdvanced = true;
            var isFreeLicense = LansazoSmartScanContext.WasFreeLicenseFlow();
            var typesToExclude = isFreeLicense ? Enumerable.Empty<IssueType>().ToArray() : new[] { IssueType.JunkFiles };
            LansazoSmartScanContext.Resolve(StepIssues.Where(result => result.HasFindings && !typesToExclude.Contains(result.Type)).Select(result => result.Type).ToArray());
        }

        #endregion Fix

        /// <summary>
        /// The button text depends on the license flow.
        /// </summary>
        private void OnLicenseChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ActionButtonText));
        }

        #region Close Window

        /// <summary>
        /// Distinct followed by Take completes after each enum value has been seen once, in any
        /// order, and then closes the main window. For example, CloseWindowRequested,
        /// ScannersStopped, a repeated ScannersStopped (ignored) and ScanFlowFinished complete it.
        /// Without CloseWindowRequested, the window never closes here.
        /// </summary>
        private void EnableCloseWindowConfirmation()
        {
            _closeWindowSubscription?.Dispose();
            _closeWindowConditions = new Subject<CloseWindowCondition>();
            _closeWindowSubscription = _closeWindowConditions
                .Distinct()
                .Take(EnumValues.GetAll<CloseWindowCondition>().Length)
                .Subscribe(_ => { }, () => { _mainWindowModel.Close(); });

            _mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
            _closeWindowSubscriptionToken = _eventAggregator.GetEvent<WindowClosingEvent>().Subscribe(HandleCloseWindow);
        }

        /// <summary>
        /// Removes the close hooks and reports ScanFlowFinished to the subject.
        /// </summary>
        private void DisableCloseWindowConfirmation()
        {
            _eventAggregator.GetEvent<WindowClosingEvent>().Unsubscribe(_closeWindowSubscriptionToken);
            _mainWindowModel.PopCloseStrategy(_windowCloseStrategy);
            _closeWindowConditions.OnNext(CloseWindowCondition.ScanFlowFinished);
        }

        /// <summary>
        /// Reacts only to closes published by this page's strategy. It records the close request
        /// and cancels, and the window closes once the scanners stop and the flow finishes.
        /// Declining the dialog leaves everything running.
        /// </summary>
        private void HandleCloseWindow(WindowClosingEventArgs args)
        {
            if (args.Publisher != _windowCloseStrategy)
            {
                return;
            }

            if (CancelConfirmationNeeded)
            {
                _messageBox.Show(_cancelSmartScanDialog, e =>
                {
                    if (e.Result == ModalDialogResult.Ok)
                    {
                        _closeWindowConditions.OnNext(CloseWindowCondition.CloseWindowRequested);
                        CancelScan();
                    }
                });
            }
            else
            {
                _closeWindowConditions.OnNext(CloseWindowCondition.CloseWindowRequested);
                CancelScan();
            }
        }

        #endregion Close Window

        #region malware LastItemScanned

        /// <summary>
        /// For a repeat malware scan, Zip pairs each item with a 200 ms tick, so items come out at
        /// most once per tick. Items that arrive faster are queued rather than dropped.
        /// </summary>
        private void SubscribeForLastMalwareItemScanned()
        {
            IObservable<string> scanProgressFeed = _malwareScanProgressProvider.LastItemScannedFeed;

            if (_finishedScans.ContainsKey(IssueType.Malware))
            {
                // There are existing malware findings, so the current malware scan is incremental.
                // Adjacent incremental scans may complete too fast to catch every progress update,
                // therefore the update feed is limited artificially.
                IObservable<long> limitFeed = Observable.Interval(TimeSpan.FromMilliseconds(200));
                scanProgressFeed = scanProgressFeed.Zip(limitFeed, (res, _) => res);
            }

            _lastMalwareItemScannedSubscription.Disposable = scanProgressFeed.Subscribe(item => { LastItemScanned = item; });
        }

        /// <summary>
        /// Disposes the provider from an earlier flow before creating one for this flow.
        /// </summary>
        private void CreateMalwareScanProgressProvider()
        {
            _malwareScanProgressProvider?.Dispose();

            _malwareScanProgressProvider = _malwareScanProgressProviderFactory.Create(_scannerServiceClient);
        }

        #endregion malware LastItemScanned

        /// <summary>
        /// First throws InvalidOperationException if there is no Performance step or that step has
        /// no scan covering JunkFiles.
        /// </summary>
        private void AdjustJunkScanLocId(bool isPaidFlow)
        {
            Steps.First(step => step.ScanStepType == LansazoScanStepType.Performance)
                 .Scans.First(scan => scan.IssueTypes.Contains(IssueType.JunkFiles))
                 .ScanTextLocId = isPaidFlow ? "LansazoSmartScanJunkProText" : "LansazoSmartScanJunkFreeText";
        }
    }
}
