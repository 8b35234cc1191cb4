/*
 * Runs the Smart Scan progress page. When the page is shown with no scan running, OnShowView loads
 * the steps, resets state, subscribes to the scanner client's events, starts the scan on the UI
 * thread and starts a background thread. That thread polls every 100 ms and advances a simulated
 * multi-step progress bar in step with the real per-step states that the scanner events fill in.
 * Those events also write findings and prerequisites into the shared scan result. When polling
 * ends, FinishScan moves to the dashboard if the scan was canceled and to the results overview
 * otherwise. During a scan, closing the window is intercepted and waits until the close request,
 * the finish event and the scanner stop have all been seen.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Core.Enums;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Core.Ui.Windows;
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.MainWindow.CloseStrategies;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.ModalDialogs;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Steps;
using DryIoc;
using DryIocAttributes;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Extensions;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public sealed class SmartScanProgressViewModel : ViewModel
    {
        private readonly ISmartScannerServiceClient _smartScanner;
        private readonly ISmartScanResult _smartScanResult;
        private readonly ICurrentUserSettings _settings;
        private readonly IScanStepProvider _scanStepProvider;
        private readonly IMultiStepFakeProgress _multiStepFakeProgress;
        private readonly ILicenseServiceClient _licenseService;
        private readonly IIssueTypeVisibilityProvider _issueTypeVisibilityProvider;
        private readonly IViewResolver _viewResolver;
        private readonly INavigationService _navigationService;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IMessageBox _messageBox;
        private readonly IMainWindowModel _mainWindowModel;
        private readonly IProcessAccess _processAccess;
        private readonly CancelWindowCloseStrategy _windowCloseStrategy;
        private readonly IEventAggregator _eventAggregator;
        private readonly CancelSmartScanDialogViewModel _cancelSmartScanDialog;

        /// <summary>
        /// Real state of each scan step, keyed by the step's TitleLocId. Reset fills it with Idle,
        /// StartScan marks the first step Scanning, and UpdateRealStates fills in the rest.
        /// </summary>
        private Dictionary<string, ScanStepState> _realScanStates;

        /// <summary>
        /// Starts as an empty collection so that VisibleScanSteps, OnLanguageChanged and
        /// OnColorSchemeChanged can run before the first scan loads real steps.
        /// </summary>
        private ScanStepCollection _scanSteps = new ScanStepCollection(Enumerable.Empty<ScanStep>());
        /// <summary>
        /// Starts true so that the first OnShowView starts a scan. It is false from scan start
        /// until FinishScan runs.
        /// </summary>
        private bool _progressFinished = true;
        private List<string> _errorMessages;

        private string _funFact;
        private bool _scanCanceled;
        private bool _scanIsRunning;
        private bool _smartScanFailed;
        /// <summary>
        /// Null until first read from settings. SmartScannerOnScanFinished sets it to false and
        /// saves that, so the confirmation dialog appears only until one scan has finished.
        /// </summary>
        private bool? _cancelConfirmationNeeded;
        /// <summary>
        /// Strongest state reported so far for each issue type. It is also the lock object for
        /// UpdateRealStates. StartScan recreates it for every scan.
        /// </summary>
        private Dictionary<IssueType, ScanStepState> _scanStateOfIssueTypes;
        private SubscriptionToken _closeWindowSubscriptionToken;
        /// <summary>
        /// Receives CloseWindowCondition values. The subscription closes the main window once every
        /// distinct condition has arrived.
        /// </summary>
        private Subject<CloseWindowCondition> _closeWindowConditions;
        private IDisposable _closeWindowSubscription;

        /// <summary>
        ///     Returns the source of the Smart Scan operation
        /// </summary>
        public string SmartScanSource { get; set; } = "UI";

        public SmartScanProgressViewModel(
            ISmartScannerServiceClient smartScannerServiceClient,
            ISmartScanResult smartScanResult,
            ICurrentUserSettings settings,
            IScanStepProvider scanStepProvider,
            IMultiStepFakeProgress multiStepFakeProgress,
            ILicenseServiceClient licenseService,
            IIssueTypeVisibilityProvider issueTypeVisibilityProvider,
            IViewResolver viewResolver,
            INavigationService navigationService,
            IMainMenuModel mainMenuModel,
            IMessageBox messageBox,
            IColorSchemeSelector colorScheme,
            IMainWindowModel mainWindowModel,
            IEventAggregator eventAggregator,
            CancelSmartScanDialogViewModel cancelSmartScanDialog,
            IProcessAccess processAccess)
        {
            _smartScanner = smartScannerServiceClient;
            _smartScanResult = smartScanResult;
            _scanStepProvider = scanStepProvider;
            _multiStepFakeProgress = multiStepFakeProgress;
            _settings = settings;
            _licenseService = licenseService;
            _issueTypeVisibilityProvider = issueTypeVisibilityProvider;
            _viewResolver = viewResolver;
            _navigationService = navigationService;
            _mainMenuModel = mainMenuModel;
            _messageBox = messageBox;
            _mainWindowModel = mainWindowModel;
            _eventAggregator = eventAggregator;
            _cancelSmartScanDialog = cancelSmartScanDialog;
            _processAccess = processAccess;

            // Pushed onto the main window while a scan runs, so a close attempt becomes a
            // WindowClosingEvent that HandleCloseWindow recognises by its publisher.
            _windowCloseStrategy = new CancelWindowCloseStrategy(eventAggregator, "window_close");

            // Registers ProgressText with the base class's language-dependent property list,
            // because its format string is translated.
            LanguageDependentProperties.Add(nameof(ProgressText));

            colorScheme.ColorSchemeChanged += OnColorSchemeChanged;
            _multiStepFakeProgress.Changed += MultiStepFakeProgressOnChanged;
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // UpdateFunFact reads the current visible step, so it is skipped until steps have been
            // loaded.
            if (_scanSteps.Count == 0)
            {
                return;
            }

            UpdateFunFact();

            foreach (var scanStep in _scanSteps)
            {
                scanStep.RefreshTitle();
            }
        }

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
        }

        public string FunFact
        {
            get => _funFact;
            set { _funFact = value; RaisePropertyChanged(nameof(FunFact)); }
        }

        public bool IsScanRunning => _scanIsRunning;

        public double Progress => _multiStepFakeProgress.Progress;

        /// <summary>
        /// The percentage is truncated by the int cast, so 42.9 is shown as 42.
        /// </summary>
        public string ProgressText => string.Format(Translation.Translate("SmartscanProgressTitle"), (int)_multiStepFakeProgress.Progress);

        public IEnumerable<ScanStep> VisibleScanSteps => _scanSteps?.VisibleSteps ?? Enumerable.Empty<ScanStep>();

        public bool CanBeCancelled { get; set; }

        public bool ScanCanceled
        {
            get => _scanCanceled;
            set
            {
                _scanCanceled = value;
                RaisePropertyChanged(nameof(ScanCanceled));
                CancelCommand.UpdateCommand();
            }
        }

        public bool CancelConfirmationNeeded
        {
            get
            {
                if (!_cancelConfirmationNeeded.HasValue)
                {
                    _cancelConfirmationNeeded = _settings.Read(SettingsSections.SMARTSCAN, "ShowCancelConfirmation", true);
                }
                // Even when the setting asks for confirmation, no dialog is needed once the scan
                // has stopped running.
                return _cancelConfirmationNeeded.GetValueOrDefault() && _scanIsRunning;
            }
        }

        /// <summary>
        /// The command can run only while a scan is running and has not already been canceled.
        /// Setting ScanCanceled refreshes this check.
        /// </summary>
        public ICommand CancelCommand => GetCommand(nameof(CancelCommand),
            () =>
            {
                if (CancelConfirmationNeeded)
                {
                    _messageBox.Show(_cancelSmartScanDialog, OnCancelSmartScanConfirmed);
                }
                else
                {
                    CancelSmartScan();
                }
            },
            () => !ScanCanceled && _scanIsRunning);

        /// <summary>
        /// Sets ScanCanceled first so the polling loop and the UI react at once. The service is
        /// called only after ScanStarted has enabled CanBeCancelled. A cancel made earlier is
        /// replayed by SmartScannerOnScanStarted.
        /// </summary>
        private void CancelSmartScan()
        {
            ScanCanceled = true;

            if (!CanBeCancelled)
            {
                return;
            }

            // CancelScan runs off the calling thread. ScannersStopped is reported whatever the
            // response is, so a pending window close is not blocked by a failed cancel.
            _ = Task.Run(() =>
            {
                DefaultResponse cancelResponse = _smartScanner?.CancelScan();
                if (cancelResponse == null || cancelResponse.Response != EResponse.OK)
                {
                    Logger.Error("SmartScannerServiceClient.CancelScan returned: {Response}", cancelResponse?.Response);
                }

                _closeWindowConditions.OnNext(CloseWindowCondition.ScannersStopped);
            });
        }

        /// <summary>
        /// Replaces any earlier subscription with a fresh subject for this scan. Distinct makes
        /// repeated conditions, such as several ScannersStopped from repeated cancels, count once.
        /// Take completes after as many distinct values as EnumValues.GetAll returns, and the
        /// completion handler then closes the main window. If no close was requested,
        /// CloseWindowRequested never arrives, so the window stays open.
        /// </summary>
        private void SetUpWaitBeforeClose()
        {
            _closeWindowSubscription?.Dispose();
            _closeWindowConditions = new Subject<CloseWindowCondition>();
            _closeWindowSubscription = _closeWindowConditions.Distinct().Take(EnumValues.GetAll<CloseWindowCondition>().Length)
                .Subscribe((_) =>
                {
                    // no-op
                }, () =>
                {
                    _mainWindowModel.Close();
                });
        }

        private void UpdateFunFact()
        {
            ScanStep scanStepToBackup = _scanSteps.CurrentVisibleStep;
            // Clears the fun fact once the current visible step has completed. Otherwise it shows
            // the translated fact for that step.
            FunFact = scanStepToBackup.State.IsCompleted() ? null : Translation.Translate(scanStepToBackup.FunFactLocId);
        }

        /// <summary>
        /// Runs on the background thread started by OnShowView. FinishScan runs after the loop
        /// whether it ended normally or by an exception. A TaskCanceledException is also treated as
        /// a cancel.
        /// </summary>
        private void StartUpdateProgress()
        {
            try
            {
                WaitForScanToFinish();
            }
            catch (TaskCanceledException ex)
            {
                Logger.Warning(ex, "Update progress failed due to cancel.");
                ScanCanceled = true;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Update progress failed.");
            }

            FinishScan();
        }

        private void WaitForScanToFinish()
        {
            // The && binds before the ||. The loop therefore continues while the scanner is
            // running, even after a cancel. Once the scanner has stopped, it continues until the
            // simulated progress completes, unless the scan was canceled. For example, a canceled
            // scan whose finish event has arrived exits on the next pass.
            while (!_multiStepFakeProgress.IsCompleted && !_scanCanceled || _scanIsRunning)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(100));

                // Step state is changed only on the UI thread. The polling thread blocks until
                // each update is done.
                UiThreadDispatcher.Invoke(UpdateScanState);
            }
        }

        /// <summary>
        /// Advances the simulated progress one step at a time. A step is finished only when the
        /// real scanner part is done (or the scanner has stopped) and the simulated step animation
        /// has also completed.
        /// </summary>
        private void UpdateScanState()
        {
            if (_scanSteps.CurrentStep.State != ScanStepState.Scanning)
            {
                // The current step has left Scanning because the scan already stopped or was
                // canceled, so there is nothing to advance.
                if (_scanCanceled || !_scanIsRunning)
                {
                    Logger.Warning("Scan status has changed while getting current scan step, skipping");
                    return;
                }

                // A running scan whose current step is not Scanning is an inconsistent state. It
                // is treated as a failed scan and canceled, which lets the polling loop end.
                Logger.Warning("Failed to get current scan step. Cancelling Smart Scan.");
                _smartScanFailed = true;
                ScanCanceled = true;
                return;
            }

            // The key must exist: Reset builds the dictionary from the same step collection.
            var realState = _realScanStates[_scanSteps.CurrentStep.TitleLocId];

            // if scan is canceled and TimeConstant has elapsed, we can finish current scan step
            // (not in the middle of the step TimeConstant elapsing)
            var isCurrentScannerFinished = realState.IsCompleted() || !_scanIsRunning;

            // FinalizeStep is requested only once per step. The IsFinalizingStep check prevents
            // repeating it on every 100 ms tick.
            if (isCurrentScannerFinished && !_multiStepFakeProgress.IsFinalizingStep)
            {
                _multiStepFakeProgress.FinalizeStep();
            }

            if (!isCurrentScannerFinished || !_multiStepFakeProgress.IsCurrentStepCompleted)
            {
                return;
            }

            // The step is closed with its real state, so the UI shows the outcome the scanner
            // reported and not Scanning.
            _scanSteps.FinishCurrentStep(realState);

            if (_scanSteps.IsLastStepCompleted)
            {
                // still could be not completed if forced by cancel
                _multiStepFakeProgress.Complete();
                return;
            }

            // Next step begins. The fun fact changes with it.
            _multiStepFakeProgress.StartNextStep();
            UpdateFunFact();
        }

        /// <summary>
        /// Runs on the UI thread. It clears _scanIsRunning and sets _progressFinished, so the next
        /// OnShowView starts a new scan.
        /// </summary>
        private void FinishScan()
        {
            try
            {
                UiThreadDispatcher.Invoke(() =>
                {
                    _scanIsRunning = false;
                    _progressFinished = true;

                    // just in case, to make sure, progress is filled - for example, when core is not responding
                    _multiStepFakeProgress.Complete();

                    if (_scanCanceled)
                    {
                        _navigationService.NavigateToDashboard();
                        return;
                    }

                    _navigationService.NavigateTo<SmartScanResultOverviewViewModel>();
                });
            }
            catch (TaskCanceledException ex)
            {
                Logger.Warning(ex, "Progress finished failed due to cancel.");
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "Update progress failed.");
            }
        }

        private void OnCancelSmartScanConfirmed(ModalDialogResultEventArgs args)
        {
            if (args.Result == ModalDialogResult.Yes)
            {
                CancelSmartScan();
            }
        }

        private void OnColorSchemeChanged(object sender, ColorScheme e)
        {
            foreach (ScanStep scanStep in _scanSteps)
            {
                scanStep.RefreshState();
            }
        }

        /// <summary>
        /// Puts the main menu in the in-flow state. A new scan starts only when none is running and
        /// the previous one has finished, so returning to the page during a scan only shows the
        /// current progress.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            _mainMenuModel.SetMenuState(MenuState.InFlow);

            if (!_scanIsRunning && _progressFinished)
            {
                // Steps are loaded before Reset because Reset builds _realScanStates from them,
                // and UpdateFunFact needs them too.
                _scanSteps = _scanStepProvider.GetScanSteps();
                RaisePropertyChanged(nameof(VisibleScanSteps));

                Reset();

                UpdateFunFact();

                if (_smartScanner != null)
                {
                    _scanIsRunning = true;
                    _progressFinished = false;

                    CancelCommand.UpdateCommand();

                    _smartScanResult.Clear();
                    // Scanner events are subscribed before StartScan so that no progress or step
                    // event is missed. SmartScannerOnScanFinished removes them again.
                    _smartScanner.ScanProgressChanged += SmartScannerOnScanProgressChanged;
                    _smartScanner.ScanStepFinished += SmartScannerOnScanStepFinished;
                    _smartScanner.ScanFinished += SmartScannerOnScanFinished;

                    Logger.Verbose("Starting smart scan...");
                    StartScan();

                    // IsBackground keeps the polling thread from keeping the process alive.
                    new Thread(StartUpdateProgress) { IsBackground = true }.Start();
                }
                else
                {
                    // Without a scanner client the page shows the loaded steps, but no scan or
                    // polling thread is started.
                    Logger.Error("Cannot start scan: ISmartScannerServiceClient could not be resolved");
                }
            }

            base.OnShowView(previousViewModel);
        }

        private void StartScan()
        {
            UiThreadDispatcher.Invoke(() =>
            {
                // starting first step but postpone step progress-timer,
                // so TimeConstant will not be used under the Responsibility limits (10% max)
                // first step duration is governed by the real progress
                _realScanStates[_scanSteps.First().TitleLocId] = ScanStepState.Scanning;
                // StepsCount counts only visible steps, matching the VisibleProgress values given
                // to UpdateRealProgress.
                _multiStepFakeProgress.Start(new MultiStepFakeProgressOptions
                {
                    StepsCount = _scanSteps.VisibleSteps.Count(),
                    UpdateInterval = TimeSpan.FromMilliseconds(100),
                    StepTimeConstant = TimeSpan.FromSeconds(10),
                    FastForwardStepTime = TimeSpan.FromSeconds(5),
                });

                _scanSteps.Start();

                _scanStateOfIssueTypes = new Dictionary<IssueType, ScanStepState>();

                int sessionId;
                // The current process's session id is sent with the start request.
                using (IProcess process = _processAccess.GetCurrentProcess())
                {
                    sessionId = process.SessionId;
                }
                // ScanStarted is subscribed before StartScan is called, so the start notification
                // is not missed. The handler removes itself after the first call.
                _smartScanner.ScanStarted += SmartScannerOnScanStarted;
                DefaultResponse response =
                    _smartScanner.StartScan(new SmartScannerStartScanArgs
                    {
                        SessionId = sessionId,
                        IssueTypes = EnumValues.GetAll<IssueType>().Except(new[] { IssueType.Dummy }).ToList()
                    });

                // A failed start marks the scan as failed and canceled, which the polling loop and
                // FinishScan act on.
                if (response.Response != EResponse.OK)
                {
                    Logger.Error("SmartScannerServiceClient.StartScan returned: {Response}", response.Response);
                    _smartScanFailed = true;
                    ScanCanceled = true;
                }
            });

            // The start time is written after the UI-thread work returns, even when the start
            // request failed.
            _settings.Write(SettingsSections.SMARTSCAN, "LastScanStartUtc", DateTime.UtcNow);
        }

        /// <summary>
        /// One-shot handler. Cancelling becomes possible only here, once the scanner reports that
        /// it has started. This is also where close-window handling is armed.
        /// </summary>
        private void SmartScannerOnScanStarted(object sender, DefaultArgs e)
        {
            _smartScanner.ScanStarted -= SmartScannerOnScanStarted;

            CanBeCancelled = true;
            SetUpWaitBeforeClose();
            _mainWindowModel.PushCloseStrategy(_windowCloseStrategy);
            _closeWindowSubscriptionToken = _eventAggregator.GetEvent<WindowClosingEvent>().Subscribe(HandleCloseWindow);

            // A cancel requested before the scan started only set ScanCanceled, so the
            // service-side cancel is made now that CanBeCancelled is true.
            if (ScanCanceled)
            {
                CancelSmartScan();
            }
        }

        private void HandleCloseWindow(WindowClosingEventArgs args)
        {
            // Only closing events published by this page's close strategy are handled. Events from
            // other strategies are ignored.
            if (args.Publisher != _windowCloseStrategy)
            {
                return;
            }

            if (CancelConfirmationNeeded)
            {
                // If the user answers No, neither a close request nor a cancel is recorded, so the
                // window stays open and the scan continues.
                _messageBox.Show(_cancelSmartScanDialog, e =>
                {
                    if (e.Result == ModalDialogResult.Yes)
                    {
                        _closeWindowConditions.OnNext(CloseWindowCondition.CloseWindowRequested);
                        CancelSmartScan();
                    }
                });
                return;
            }

            // The close request is recorded before the cancel, so the window can close as soon as
            // the scanner stops and the finish event is handled.
            _closeWindowConditions.OnNext(CloseWindowCondition.CloseWindowRequested);
            CancelSmartScan();
        }

        private void SmartScannerOnScanProgressChanged(object sender, SmartScannerScanProgressArgs e)
        {
            if (e?.Progress == null)
            {
                Logger.Error("SmartScannerOnScanProgressChanged returned Progress is null");
                return;
            }

            // Per-issue-type percentages are added to the steps first. The resulting visible
            // progress then drives the simulated bar.
            UpdateScanStepWithProgress(e.Progress);

            _multiStepFakeProgress.UpdateRealProgress(_scanSteps.VisibleProgress);
        }

        private void SmartScannerOnScanStepFinished(object sender, SmartScannerScanStepFinishedArgs e)
        {
            // A failed step is logged and marks the whole scan as failed, but its results are
            // still processed below.
            if (e.OperationResult == OperationResult.Failed)
            {
                Logger.Error("SmartScannerOnScanStepFinished returned OperationResult.Failed. Findings count:  {IssueTypes}='{Count}'",
                    string.Join("|", e.IssueTypes), e.Findings?.Count);
                if (e.ErrorMessages != null)
                {
                    foreach (string message in e.ErrorMessages)
                    {
                        Logger.Error("SmartScannerOnScanStepFinished error message: {ErrorMessage}", message);
                    }
                }

                _smartScanFailed = true;
            }

            // fake progress stuff
            var finishedProgressDictionary = new Dictionary<IssueType, Progress>();
            // Each issue type in this event counts as 100 % done, so its step's progress reaches
            // completion even without a final progress event.
            e.IssueTypes.ForEach(i => finishedProgressDictionary.Add(i, new Progress { Percent = 100.0 }));

            UpdateScanStepWithProgress(finishedProgressDictionary);

            // Hidden findings are replaced before the states are worked out, so they cannot raise
            // a step above Good or count for prerequisites.
            e = ResetInvisibleResults(e);

            // real stuff
            UpdateRealStates(e);
            UpdateFindings(e.Findings);
            UpdatePrerequisites(e.Prerequisites, e.Findings);

            _multiStepFakeProgress.UpdateRealProgress(_scanSteps.VisibleProgress);
        }

        /// <summary>
        /// Replaces e.Findings with a filtered list and returns the same args object. Visibility is
        /// decided per issue type against the main license, which may be null.
        /// </summary>
        private SmartScannerScanStepFinishedArgs ResetInvisibleResults(SmartScannerScanStepFinishedArgs e)
        {
            var mainLicense = _licenseService.GetMainLicense()?.License;

            e.Findings = e.Findings
                .Select(f => HideInvisibleFinding(f, _issueTypeVisibilityProvider.IsVisibleDuringScan(f.IssueType, mainLicense)))
                .ToList();

            return e;
        }

        /// <summary>
        /// A hidden finding keeps its issue type but gets value 0, severity Good and FreeValue
        /// ulong.MaxValue. Value 0 keeps it out of GetScanState and UpdatePrerequisites.
        /// </summary>
        internal static Finding HideInvisibleFinding(Finding f, bool isVisible)
        {
            if (!isVisible)
            {
                return new Finding(f.IssueType, 0, Severity.Good, ulong.MaxValue);
            }

            return f;
        }

        private void SmartScannerOnScanFinished(object sender, SmartScannerScanFinishedArgs e)
        {
            // Scanner events, the window-closing subscription and the close strategy are all
            // removed, so the next scan can subscribe again without duplicate handlers.
            _smartScanner.ScanProgressChanged -= SmartScannerOnScanProgressChanged;
            _smartScanner.ScanFinished -= SmartScannerOnScanFinished;
            _smartScanner.ScanStepFinished -= SmartScannerOnScanStepFinished;
            _eventAggregator.GetEvent<WindowClosingEvent>().Unsubscribe(_closeWindowSubscriptionToken);
            _mainWindowModel.PopCloseStrategy(_windowCloseStrategy);

            Logger.Verbose("Smart scan finished");

            if (e.ErrorMessages != null)
            {
                _errorMessages.AddRange(e.ErrorMessages);
            }

            // The finish event's findings and prerequisites go into the result without the
            // visibility filtering used for per-step events.
            UpdateFindings(e.Findings);
            UpdatePrerequisites(e.Prerequisites, e.Findings);

            if (_smartScanFailed)
            {
                Logger.Warning("Smart scan failed partially: {ErrorMessages}", string.Join(", ", _errorMessages));
            }

            SmartScanSource = "UI";
            // Any finished scan, canceled or not, switches off the cancel confirmation for later
            // scans and saves that setting.
            if (!_cancelConfirmationNeeded.HasValue || _cancelConfirmationNeeded == true)
            {
                _cancelConfirmationNeeded = false;
                _settings.Write(SettingsSections.SMARTSCAN, "ShowCancelConfirmation", false);
            }

            // The scan date is recorded only for scans that were not canceled.
            if (!_scanCanceled)
            {
                _smartScanResult.UpdateScanDate();
            }

            _scanIsRunning = false;
            // Clearing _scanIsRunning lets UpdateScanState treat the current step as finished and
            // lets the polling loop end. Fast-forwarding drives the remaining simulated steps to
            // completion.
            _multiStepFakeProgress.FastForwardAllSteps();

            CanBeCancelled = false;
            CancelCommand.UpdateCommand();

            // One of the conditions a pending window close waits for.
            _closeWindowConditions.OnNext(CloseWindowCondition.FinishEventHandled);
        }

        private void MultiStepFakeProgressOnChanged(object sender, double newProgress)
        {
            // The tile receives a fraction, so a progress of 37.5 is sent as 0.375, together with
            // the cancel flag.
            Messenger.Default.Send(new TileProgressMessage
            {
                Progress = newProgress / 100.0,
                Cancelled = ScanCanceled,
                ProxyViewKey = _viewResolver.GetViewKey<SmartScanViewModel>(),
            });

            RaisePropertyChanged(nameof(Progress));
            RaisePropertyChanged(nameof(ProgressText));
        }

        /// <summary>
        /// Updates Prerequisites with Findings with indicators which are visible on UI
        /// </summary>
        private void UpdatePrerequisites(List<Prerequisite> prerequisites, List<Finding> findings)
        {
            // A prerequisite is kept only if there is a finding for the same issue type with a
            // nonzero value. With null prerequisites an empty list is still passed to the result.
            List<Prerequisite> returnedWithResults = new List<Prerequisite>();
            if (prerequisites != null)
            {
                foreach (Prerequisite prerequisite in prerequisites)
                {
                    // ProportionalOptimization and DefragIndex return 0 if is not relevant
                    Finding foundFinding = findings.FirstOrDefault(f => f.IssueType == prerequisite.IssueType &&
                                                                                      f.Value != 0);

                    if (foundFinding != null)
                    {
                        returnedWithResults.Add(prerequisite);
                    }
                }
            }

            _smartScanResult.UpdatePrerequisites(returnedWithResults);
        }

        private void UpdateRealStates(SmartScannerScanStepFinishedArgs args)
        {
            // The steps and the per-issue-type dictionary are read and changed under a lock on
            // that dictionary.
            lock (_scanStateOfIssueTypes)
            {
                ScanStepState newScanState = GetScanState(args);
                foreach (IssueType issueType in args.IssueTypes)
                {
                    SetScanStateOfIssueType(issueType, newScanState);
                }

                foreach (ScanStep scanStep in _scanSteps)
                {
                    // A step gets a real state only after every one of its issue types has
                    // reported. That state is the highest ScanStepState, by enum order, among
                    // them. For example, a step that covers two issue types stays at its earlier
                    // value until the second one reports.
                    if (scanStep.IssueTypes.All(_scanStateOfIssueTypes.ContainsKey))
                    {
                        _realScanStates[scanStep.TitleLocId] = _scanStateOfIssueTypes
                            .Where(i => scanStep.IssueTypes.Contains(i.Key))
                            .Max(j => j.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the issue type if new, then keeps the higher of the stored and new state. A later
        /// report can raise a state but never lower it.
        /// </summary>
        private void SetScanStateOfIssueType(IssueType issueType, ScanStepState scanState)
        {
            if (!_scanStateOfIssueTypes.ContainsKey(issueType))
            {
                _scanStateOfIssueTypes.Add(issueType, scanState);
            }

            _scanStateOfIssueTypes[issueType] = _scanStateOfIssueTypes[issueType] > scanState ?
                _scanStateOfIssueTypes[issueType] :
                scanState;
        }

        private void UpdateFindings(List<Finding> findings)
        {
            if (findings == null)
            {
                return;
            }

            // Findings with value 0 are logged with their original severity and with the Good
            // severity they are mapped to.
            findings.ForEach(f => Logger.Information("Progress Update Findings: {IssueType} {Value} {Severity} -> {Severity1}",
                    f.IssueType, f.Value, f.Severity, f.Value == 0 ? Severity.Good : f.Severity));

            // The result receives copies in which any zero-value finding has severity Good.
            _smartScanResult.UpdateFindings(findings.Select(f => 
                    new Finding(f.IssueType, f.Value, f.Value == 0 ? Severity.Good : f.Severity, f.FreeValue)));
        }

        private void UpdateScanStepWithProgress(Dictionary<IssueType, Progress> progressDictionary)
        {
            foreach (KeyValuePair<IssueType, Progress> pair in progressDictionary)
            {
                _scanSteps.AddProgress(pair.Key, pair.Value.Percent);
            }
        }

        /// <summary>
        /// Null findings and failed steps map to Good. Otherwise MajorIssue wins over Issue, and
        /// findings with value 0 are ignored. For example, one Issue finding with value 3 plus a
        /// zero-value MajorIssue finding gives Issue.
        /// </summary>
        private static ScanStepState GetScanState(SmartScannerScanStepFinishedArgs args)
        {
            if (args.Findings == null || args.OperationResult == OperationResult.Failed)
            {
                return ScanStepState.Good;
            }

            if (args.Findings.Any(f => f.Severity == Severity.MajorIssue && f.Value != 0))
            {
                return ScanStepState.MajorIssue;
            }

            if (args.Findings.Any(f => f.Severity == Severity.Issue && f.Value != 0))
            {
                return ScanStepState.Issue;
            }

            return ScanStepState.Good;
        }

        /// <summary>
        /// Clears the simulated progress, the cancel and failure flags, the error list and the step
        /// states for a new scan.
        /// </summary>
        private void Reset()
        {
            _multiStepFakeProgress.Reset();
            ScanCanceled = false;
            _smartScanFailed = false;

            _errorMessages = new List<string>();

            _scanSteps.Reset();

            // Every step starts Idle. Step TitleLocIds must be unique, because ToDictionary throws
            // on a duplicate key.
            _realScanStates = _scanSteps.ToDictionary(step => step.TitleLocId, _ => ScanStepState.Idle);
        }
        
        /// <summary>
        /// The conditions a pending window close waits for. SetUpWaitBeforeClose closes the window
        /// only after each one has been reported at least once.
        /// </summary>
        private enum CloseWindowCondition
        {
            CloseWindowRequested,
            FinishEventHandled,
            ScannersStopped,
        }
    }
}
