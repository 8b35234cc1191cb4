/*
 * Builds the Active Scans page. It turns each entry of the scan queue's current snapshot into an
 * item view model chosen by the entry's state, keeps that list in Items, and counts the sessions
 * by state for a telemetry event sent when the view is shown. The constructor fills the list once
 * and then subscribes to the queue's Changed stream, so every queue change rebuilds the whole list
 * and disposes the items it replaced. OnShowView remembers which page the user came from, and Back
 * uses that to choose between the manage-scans page and the scanner intro.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.States;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels
{
    [ExportEx]
    internal class ActiveScansViewModel : ViewModel, IActiveScansViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly ITranslator _translator;
        private readonly IScanQueue _scanQueue;
        private readonly IAntivirusUpdaterServiceClient _updaterClient;
        /// <summary>
        /// These lazy wrappers are passed on untouched to the item view models; this class never
        /// reads their Value itself.
        /// </summary>
        private readonly Lazy<IMessageBox> _messageBox;
        private readonly Lazy<ModalDialogs.ICancelRunningScanConfirmationViewModel> _cancelRunningScanConfirmation;
        private readonly Lazy<ModalDialogs.ICancelQueuedScanConfirmationViewModel> _cancelQueuedScanConfirmation;
        private readonly Dalrotia.Spotlight.Common.Interface.Services.ITelemetryServiceClient _telemetry;
        private ObservableCollection<ScanStateViewModelBase> _items = new ObservableCollection<ScanStateViewModelBase>();
        /// <summary>
        /// Holds the counts from the latest rebuild. Every RefreshScanItems call sets it, so it is
        /// non-null once the constructor has finished.
        /// </summary>
        private Statistics _statistics;

        public List<BreadCrumbItem> BreadCrumbs { get; private set; }

        public ObservableCollection<ScanStateViewModelBase> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public ActiveScansViewModel(
            INavigationService navigationService,
            IScannerProxyViewModel scannerProxyViewModel,
            ITranslator translator,
            IScanQueue scanQueue,
            IAntivirusUpdaterServiceClient updaterClient,
            Lazy<IMessageBox> messageBox,
            Lazy<ModalDialogs.ICancelRunningScanConfirmationViewModel> cancelRunningScanConfirmation,
            Lazy<ModalDialogs.ICancelQueuedScanConfirmationViewModel> cancelQueuedScanConfirmation,
            Dalrotia.Spotlight.Common.Interface.Services.ITelemetryServiceClient telemetry)
        {
            _navigationService = navigationService;
            _scannerProxyViewModel = scannerProxyViewModel;
            _translator = translator;
            _scanQueue = scanQueue;
            _updaterClient = updaterClient;
            _messageBox = messageBox;
            _cancelRunningScanConfirmation = cancelRunningScanConfirmation;
            _cancelQueuedScanConfirmation = cancelQueuedScanConfirmation;
            _telemetry = telemetry;
            
            BackCommand = new DelegateCommand(Back);

            InitBreadCrumbNavigation();
            
            // This must run in the constructor, because OnViewIsShown reads _statistics and only
            // this method sets it.
            RefreshScanItems();

            // Each Changed notification rebuilds the full list rather than patching it, and the
            // notification's payload is ignored.
            RegisterDisposable(_scanQueue.Changed.Subscribe(x => OnScanQueueChanged()));
        }

        public ICommand BackCommand { get; }

        public override void OnViewIsShown()
        {
            // Example: a snapshot of one running, two queued and one canceled scan reports running
            // 1, queued 2, finished 1 and total 4.
            _telemetry.TrackEvent(new Dalrotia.Spotlight.Common.Interface.Arguments.TelemetryEventArgs("Spotlight Active Scans Shown", new[]
            {
                new TelemetryEventProperty("queued_scans", _statistics.Queued),
                new TelemetryEventProperty("running_scans", _statistics.Running),
                new TelemetryEventProperty("finished_scans", _statistics.Finished),
                new TelemetryEventProperty("total_scans", _statistics.Total)
            }));
            base.OnViewIsShown();
        }

        public Dalrotia.Spotlight.Core.Ui.Foundation.IViewModel PreviousView { get; set; }

        public override void OnShowView(object previousViewModel)
        {
            // Arriving from the progress view keeps the earlier PreviousView, so Back skips the
            // progress view and returns to the page before it. A non-null argument that is not an
            // IViewModel makes the cast throw.
            if (!(previousViewModel is IScannerProgressViewModel))
            {
                PreviousView = (Dalrotia.Spotlight.Core.Ui.Foundation.IViewModel)previousViewModel;
            }

            base.OnShowView(previousViewModel);
        }

        private void InitBreadCrumbNavigation()
        {
            // There are three crumbs: security tiles, scanner intro, and this page. This page is
            // the current one, so it cannot be navigated to.
            BreadCrumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    LocId = "MainMenuSecurity",
                    CanNavigateTo = true,
                    NavigationCommand = new DelegateCommand(() =>
                        _navigationService.NavigateTo<SecurityTilesViewModel>())
                },
                new BreadCrumbItem
                {
                    LocId = "SecurityAntivirusScanTileTitle",
                    CanNavigateTo = true,
                    NavigationCommand = new DelegateCommand(() => { _scannerProxyViewModel.ShowIntro(); })
                },
                new BreadCrumbItem
                {
                    LocId = "ActiveScansTitle",
                    CanNavigateTo = false
                }
            };
        }

        private void OnScanQueueChanged()
        {
            RefreshScanItems();
        }
        private void RefreshScanItems()
        {
            // A fresh counter is made for each rebuild and is filled as a side effect of the
            // projection below.
            var statistics = new Statistics();

            var oldItems = Items;
            // The ObservableCollection constructor enumerates the lazy Select at once, so
            // statistics is complete before it is stored. If a session has an unsupported type,
            // the exception leaves Items, _statistics and the old items untouched.
            Items = new ObservableCollection<ScanStateViewModelBase>(
                                        _scanQueue.ScanSessionsSnapshot.Select(x =>
                                            CreateViewModelFromScanSession(x, statistics)));

            _statistics = statistics;

            // Old items are disposed only after Items points at the new list, so the bound view
            // moves off them first. Only items that implement IDisposable are affected.
            oldItems.OfType<IDisposable>().ToList().ForEach(x => x.Dispose());
        }

        private void Back()
        {
            // Coming from the scheduled-scans list returns there through ShowManageScans; every
            // other origin, including a null PreviousView, goes to the intro.
            var prevPageWasScheduledScans = PreviousView is ISchedulerListViewModel;
            if (prevPageWasScheduledScans)
            {
                _scannerProxyViewModel.ShowManageScans();
                return;
            }
            
            _scannerProxyViewModel.ShowIntro();
        }

        /// <summary>
        /// Increments Total plus one per-state counter. Canceled and failed sessions count as
        /// finished, so Running + Queued + Finished equals Total after every rebuild that
        /// completes.
        /// </summary>
        private ScanStateViewModelBase CreateViewModelFromScanSession(IScanSessionState scanSession, Statistics s)
        {
            s.Total++;

            switch (scanSession)
            {
                case IRunningScan runningScan:
                    s.Running++;
                    return CreateViewModelFromRunningScan(runningScan);
                case IQueuedScan queuedScan:
                    s.Queued++;
                    // Queued has just been incremented, so it equals 1 only for the first queued
                    // session in snapshot order. Example: for [running, queued A, queued B], A
                    // gets the first-queued view and B gets the later view.
                    return CreateViewModelFromQueuedScan(queuedScan, isFirstQueuedScan: s.Queued == 1);
                case IFinishedScan finishedScan:
                    s.Finished++;
                    return CreateViewModelFromFinishedScan(finishedScan);
                case ICanceledScan canceledScan:
                    s.Finished++;
                    return CreateViewModelFromCanceledScan(canceledScan);
                case IFailedScan failedScan:
                    s.Finished++;
                    return CreateViewModelFromFailedScan(failedScan);
                default:
                    // Any session type not matched above throws here, which aborts the whole
                    // rebuild.
                    throw new NotSupportedException();
            }
        }

        private ScanStateViewModelBase CreateViewModelFromRunningScan(IRunningScan runningScan)
        {
            return new InProgressViewModel(_scannerProxyViewModel, _translator, runningScan, _messageBox,
                _cancelRunningScanConfirmation);
        }

        private ScanStateViewModelBase CreateViewModelFromQueuedScan(IQueuedScan queuedScan, bool isFirstQueuedScan)
        {
            if (isFirstQueuedScan)
            {
                // The updater is asked at most once per rebuild, because only the first queued
                // session reaches this branch.
                var isUpdateRunning = IsUpdateRunning();
                return isUpdateRunning
                    ? (ScanStateViewModelBase)new QueuedUpdateRunningViewModel(queuedScan, _translator, _messageBox,
                        _cancelQueuedScanConfirmation)
                    : new QueuedFirstViewModel(queuedScan, _translator, _messageBox, _cancelQueuedScanConfirmation);
            }

            return new QueuedLaterViewModel(queuedScan, _translator, _messageBox, _cancelQueuedScanConfirmation);
        }

        private ScanStateViewModelBase CreateViewModelFromFinishedScan(IFinishedScan finishedScan)
        {
            // This is checked before the infection count, so a result that needs a reboot shows
            // the restart view even when threats were found.
            if (finishedScan.Result.IsRebootNeeded)
            {
                return new RestartRequiredViewModel(_scannerProxyViewModel, _translator, finishedScan);
            }

            return finishedScan.Result.Infected == 0
                ? (ScanStateViewModelBase)new FinishedWithoutFindingsViewModel(_scannerProxyViewModel, _translator, finishedScan)
                : new FinishedWithFindingsViewModel(_scannerProxyViewModel, _translator, finishedScan);
        }

        private ScanStateViewModelBase CreateViewModelFromCanceledScan(ICanceledScan canceledScan)
        {
            return canceledScan.Result.Infected == 0
                ? (ScanStateViewModelBase)new CanceledWithoutFindingsViewModel(_scannerProxyViewModel, _translator, canceledScan)
                : new CanceledWithFindingsViewModel(_scannerProxyViewModel, _translator, canceledScan);
        }

        private ScanStateViewModelBase CreateViewModelFromFailedScan(IFailedScan failedScan)
        {
            return new FailedViewModel(failedScan, _translator);
        }

        private bool IsUpdateRunning()
        {
            var updateStatus = _updaterClient.GetUpdateStatus();
            // A response other than Ok counts as no update running, so the first queued scan then
            // shows the plain first-in-queue view.
            return updateStatus.Response == Dalrotia.Spotlight.Common.Interface.Response.EResponse.Ok && updateStatus.UpdateStatus.IsUpdating;
        }

        /// <summary>
        /// Mutable counters shared with CreateViewModelFromScanSession for the length of one
        /// rebuild.
        /// </summary>
        private sealed class Statistics
        {
            public int Running { get; set; }
            public int Queued { get; set; }
            public int Finished { get; set; }
            public int Total { get; set; }
        }
    }
}
