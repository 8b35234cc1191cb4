/*
 * Decides which software updater screen the proxy view model shows by mapping scan states onto a
 * guarded view state machine. A scan request moves the view through ScanStarting to Progress on
 * the caller's thread, then starts the service scan on a thread-pool thread. Service events for
 * scan state, scan finish and update state are passed to the UI thread and turned into further
 * transitions. The first StartScan call attaches those handlers, and until then any requested
 * state shows the intro screen. ViewStateMachine refuses and logs moves not in its table, so a
 * view callback runs only after its move is committed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Arguments.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;
using DryIocAttributes;
using Serilog;
using ILogger = Serilog.ILogger;
using LoggerFactory = Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;

// ReSharper disable AccessToModifiedClosure
// reason: should behave as expected

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Services
{
    [ExportEx(typeof(ISoftwareUpdaterWorkflow), IfAlreadyExported = IfAlreadyExported.Keep)]
    public class SoftwareUpdaterWorkflow : ISoftwareUpdaterWorkflow
    {
        /// <summary>
        /// Every screen change goes through this machine, so a refused transition means the
        /// matching view is not shown.
        /// </summary>
        private readonly ViewStateMachine _viewStateMachine = ViewStateMachine.Create();

        private readonly ISoftwareUpdaterProxyViewModel _softwareUpdaterProxyViewModel;
        private readonly ISoftwareUpdaterServiceClient _softwareUpdaterServiceClient;
        private readonly IAppViewModelCollectionConverter _appCollectionConverter;
        private readonly IUiThreadDispatcher _uiDispatcher;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Starts empty so the result view has something to show before any scan finishes. It is
        /// replaced on each successful scan finish and handed new update states by update events.
        /// </summary>
        private AppViewModelCollection _lastAppCollection = new AppViewModelCollection();

        /// <summary>
        /// Read and written only under _workflowLocker; once true it is never reset.
        /// </summary>
        private bool _wasScanEverStarted;
        private readonly object _workflowLocker = new object();

        public SoftwareUpdaterWorkflow(
            ISoftwareUpdaterProxyViewModel softwareUpdaterProxyViewModel,
            ISoftwareUpdaterServiceClient softwareUpdaterServiceClient,
            IAppViewModelCollectionConverter appCollectionConverter,
            IUiThreadDispatcher uiDispatcher,
            ITaskRunner taskRunner)
        {
            _softwareUpdaterProxyViewModel = softwareUpdaterProxyViewModel;
            _softwareUpdaterServiceClient = softwareUpdaterServiceClient;
            _appCollectionConverter = appCollectionConverter;
            _uiDispatcher = uiDispatcher;
            _taskRunner = taskRunner;
        }

        public void ShowCurrentState()
        {
            var state = _softwareUpdaterServiceClient.GetScanState();

            // A failed or null response leaves the view unchanged; a success with no state value
            // is treated as NotStarted.
            if (state?.IsSuccess() == true)
            {
                ShowCurrentState(state.State.ValueOr(ScanState.NotStarted));
            }
        }

        public void StartScan()
        {
            // The lock makes the subscribe-once check atomic, so two concurrent calls cannot
            // attach the handlers twice.
            lock (_workflowLocker)
            {
                if (!_wasScanEverStarted)
                {
                    // we need to attach events to the service only on app start
                    // in this way we prevent unwanted and unknown behaviors when state changes will trigger
                    // when the app is not opened
                    _softwareUpdaterServiceClient.ScanStateChanged += OnScanStateChanged;
                    _softwareUpdaterServiceClient.ScanFinished += OnScanFinished;
                    _softwareUpdaterServiceClient.UpdateStateChanged += OnUpdateStateChanged;
                    _wasScanEverStarted = true;
                }
            }

            // ScanStarting can only be reached from None, Intro, ScanResult and
            // ErrorNoInternetConnection, so a call made while in Progress, Error or
            // ErrorAcknowledged shows nothing and starts no scan. From ScanStarting the only
            // allowed step is Progress. ShowCurrentState(Scanning) then asks for Progress again,
            // which Progress to Progress permits, and that request shows the progress view before
            // the service call is started.
            _viewStateMachine.TrySetState(
                ViewState.ScanStarting,
                () =>
                {
                    _viewStateMachine.TrySetState(
                        ViewState.Progress,
                        () =>
                        {
                            ShowCurrentState(ScanState.Scanning);
                            _taskRunner.StartOnThreadPoolThread(StartScanInternal);
                        });
                });
        }

        public void ResetScanError()
        {
            // Error leads only to ErrorAcknowledged, so the error screen must be acknowledged
            // before Intro can be reached. If the view is not Error, the first step is refused,
            // and the second succeeds only from a state that allows Intro, such as ScanResult.
            _viewStateMachine.TrySetState(ViewState.ErrorAcknowledged);
            _viewStateMachine.TrySetState(ViewState.Intro);
        }

        private void StartScanInternal()
        {
            var result = _softwareUpdaterServiceClient.StartScan();

            // Only the failure path switches views here; on success the view is advanced by the
            // service's events.
            if (result.Response != EResponse.Success)
            {
                // in case the OperationState is already Running we are not intercepting this because optimistically
                // thinking that the scan is actually finished and OperationState will be IDLE ( we are in this branch only
                // on Back -> StartScan because the progress will be displayed ).
                _uiDispatcher.Invoke(() => ShowCurrentState(ScanState.ErrorGeneral));
            }
        }

        private void ShowCurrentState(ScanState state)
        {
            // Until the first StartScan, every requested state shows the intro screen instead,
            // with the current auto-update state.
            lock (_workflowLocker)
            {
                if (!_wasScanEverStarted)
                {
                    _viewStateMachine.TrySetState(
                        ViewState.Intro,
                        () => { _softwareUpdaterProxyViewModel.ShowIntroView(GetAutoUpdateState()); });
                    return;
                }
            }

            switch (state)
            {
                // NotStarted maps to Intro only while the view is None or Intro; from any other
                // view it falls to the default branch. For example, after a scan finishes the view
                // is ScanResult, so NotStarted shows the result view again with the latest
                // collection instead of returning to the intro.
                case ScanState.NotStarted when _viewStateMachine.CurrentView == ViewState.None || _viewStateMachine.CurrentView == ViewState.Intro:
                {
                    _viewStateMachine.TrySetState(ViewState.Intro, () => { _softwareUpdaterProxyViewModel.ShowIntroView(GetAutoUpdateState()); });
                    break;
                }

                case ScanState.ErrorGeneral:
                {
                    _viewStateMachine.TrySetState(ViewState.Error, () => { _softwareUpdaterProxyViewModel.ShowScanGeneralErrorView(); });
                    break;
                }

                case ScanState.ErrorNetwork:
                {
                    _viewStateMachine.TrySetState(ViewState.ErrorNoInternetConnection, () => { _softwareUpdaterProxyViewModel.ShowScanNoInternetConnectionErrorView(); });
                    break;
                }

                case ScanState.Scanning:
                {
                    _viewStateMachine.TrySetState(ViewState.Progress, () => { _softwareUpdaterProxyViewModel.ShowScanProgressView(); });
                    break;
                }

                // Covers Done and any scan state not matched above. ScanResult to ScanResult is
                // allowed, so this also refreshes a result view that is already shown.
                default:
                {
                    _viewStateMachine.TrySetState(ViewState.ScanResult, () => { _softwareUpdaterProxyViewModel.ShowScanResultView(_lastAppCollection, GetAutoUpdateState()); });
                    break;
                }
            }
        }

        private AutoUpdateState GetAutoUpdateState()
        {
            // Null when the service gives no response; the view model receives that null as is.
            return _softwareUpdaterServiceClient.GetAutoUpdateState()?.State;
        }

        #region events

        private void OnScanStateChanged(object sender, SoftwareUpdaterScanStateChangedArgs e)
        {
            // Each service event handler hands its work to the UI dispatcher before touching views
            // or the collection.
            _uiDispatcher.Invoke(() => OnScanStateChanged(e));
        }

        private void OnScanStateChanged(SoftwareUpdaterScanStateChangedArgs e)
        {
            if (e.NewState == ScanState.Done)
            { // IMPORTANT: handle this case in OnScanFinished
                return;
            }

            ShowCurrentState(e.NewState);
        }

        private void OnScanFinished(object sender, SoftwareUpdaterScanFinishedArgs e)
        {
            _uiDispatcher.Invoke(() => OnScanFinished(e));
        }

        private void OnScanFinished(SoftwareUpdaterScanFinishedArgs e)
        {
            // Error results reuse the error mapping in ShowCurrentState, where Error and
            // ErrorNoInternetConnection can both be reached from Progress.
            switch (e.State)
            {
                case ScanState.ErrorGeneral:
                case ScanState.ErrorNetwork:
                {
                    ShowCurrentState(e.State);
                    break;
                }

                default:
                {
                    // The collection is replaced only if the move to ScanResult is allowed.
                    // ShowCurrentState(NotStarted) then runs with the view already at ScanResult,
                    // takes the default branch and shows the result view with the new collection.
                    _viewStateMachine.TrySetState(
                        ViewState.ScanResult,
                        () =>
                        {
                            _lastAppCollection =  _appCollectionConverter.Convert(e.Products?.Values);
                            ShowCurrentState(ScanState.NotStarted);
                        });
                    break;
                }
            }
        }

        private void OnUpdateStateChanged(object sender, SoftwareUpdaterUpdateStateChangedArgs e)
        {
            _uiDispatcher.Invoke(() => OnUpdateStateChanged(e));
        }

        private void OnUpdateStateChanged(SoftwareUpdaterUpdateStateChangedArgs e)
        {
            // Hands the new update states to the current collection without switching views.
            _lastAppCollection?.UpdateStates(e.NewStates);
        }

        #endregion
    }

    /// <summary>
    /// Holds the current screen and a table of allowed moves between screens; one lock guards both
    /// checking and committing a move.
    /// </summary>
    public class ViewStateMachine
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ViewStateMachine>();
        private readonly Dictionary<ViewState, HashSet<ViewState>> _allowedTransitions = new Dictionary<ViewState, HashSet<ViewState>>();

        private readonly object _locker = new object();

        /// <summary>
        /// Starts at default(ViewState) and changes only through an allowed TrySetState.
        /// </summary>
        public ViewState CurrentView { get; private set; }

        public static ViewStateMachine Create()
        {
            // Error can be left only through ErrorAcknowledged, and ScanStarting can only move on
            // to Progress.
            return new ViewStateMachine()
                .AllowTransitions(ViewState.None, ViewState.Intro, ViewState.ScanStarting, ViewState.Progress, ViewState.ScanResult, ViewState.Error, ViewState.ErrorNoInternetConnection)
                .AllowTransitions(ViewState.Intro, ViewState.Intro, ViewState.Progress, ViewState.ScanStarting)
                .AllowTransitions(ViewState.Progress, ViewState.Progress, ViewState.ScanResult, ViewState.Error, ViewState.ErrorNoInternetConnection)
                .AllowTransitions(ViewState.ScanResult, ViewState.Intro, ViewState.ScanResult, ViewState.ScanStarting)
                .AllowTransitions(ViewState.ScanStarting, ViewState.Progress)
                .AllowTransitions(ViewState.Error, ViewState.ErrorAcknowledged)
                .AllowTransitions(ViewState.ErrorAcknowledged, ViewState.Intro, ViewState.Progress, ViewState.ScanResult)
                .AllowTransitions(ViewState.ErrorNoInternetConnection, ViewState.Intro, ViewState.ScanStarting);
        }

        public void TrySetState(ViewState newState)
        {
            TrySetState(newState, () => { });
        }

        /// <summary>
        /// A refused move is logged as a warning and its callback is skipped. An allowed move is
        /// committed under the lock, and its callback runs after the lock is released, so callbacks
        /// that request further moves, as StartScan's nested ones do, find the new state already in
        /// place.
        /// </summary>
        public void TrySetState(ViewState newState, Action onSuccess)
        {
            lock (_locker)
            {
                if (!IsTransitionAllowed(newState))
                {
                    _logger.Warning("transition from {CurrentView} to {NewState} is not allowed.", CurrentView, newState);
                    return;
                }

                _logger.Debug("transition from {CurrentView} to {NewState} is allowed.", CurrentView, newState);

                CurrentView = newState;
            }

            onSuccess();
        }

        private ViewStateMachine AllowTransitions(ViewState from, params ViewState[] to)
        {
            // Repeated calls for the same source state add to its set rather than replacing it.
            if (!_allowedTransitions.TryGetValue(from, out var set))
            {
                set = _allowedTransitions[from] = new HashSet<ViewState>();
            }

            set.UnionWith(to);

            return this;
        }

        private bool IsTransitionAllowed(ViewState newState)
        {
            // A current state with no entry in the table allows no move at all.
            return _allowedTransitions.TryGetValue(CurrentView, out var set) && set.Contains(newState);
        }
    }
}
