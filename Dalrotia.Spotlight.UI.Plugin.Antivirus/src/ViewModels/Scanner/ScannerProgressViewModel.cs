/*
 * Shows live progress for a single scan session chosen by ScanSessionId, which has to be set
 * before the page is shown. OnShowView resets the counters and looks the session up in the queue
 * snapshot. A completed session is handled at once. A running one gets a progress-feed
 * subscription, and a queue-change subscription catches later transitions from queued to running
 * to a terminal state. On completion both subscriptions are dropped. A background task then holds
 * the page for a minimum time with simulated progress and finally asks the proxy to show results,
 * or the intro after a failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Prism.Commands;
using Prism.Events;
using Serilog;
using ILogger = Serilog.ILogger;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    [ExportEx]
    public class ScannerProgressViewModel : SecurityViewModelBase, IScannerProgressViewModel
    {
        /// <summary>
        /// Minimum time in milliseconds the page stays visible before moving on, compared against
        /// the elapsed time since OnShowView.
        /// </summary>
        private const int MinimalPageShowDuration = 2000;
        /// <summary>
        /// Feed progress arrives as a fraction and is scaled to percent here; the tile message
        /// divides it back, so 0.5 becomes 50 and then 0.5 again.
        /// </summary>
        private const int PercentageMultiplier = 100;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IClock _clock;
        private readonly IScannerProxyViewModel _scannerProxyViewModel;
        private readonly INavigationService _navigationService;
        private readonly ITranslator _translator;
        private readonly Lazy<IMessageBox> _messageBox;
        private readonly Lazy<ICancelRunningScanConfirmationViewModel> _cancelRunningScanConfirmation;
        private readonly IScanQueue _scanQueue;
        private readonly UI.Common.ViewModels.IUiThreadDispatcher _uiThreadDispatcher;
        /// <summary>
        /// Each subscription field holds at most one subscription; DisposeFeedSubscription runs
        /// before a replacement is stored.
        /// </summary>
        private IDisposable _scanProgressSubscription;
        private IDisposable _scanQueueChangedSubscription;
        private string _scanName;
        private DateTime _start;
        private double _progress;
        private int _itemsScanned;
        private int _threatsDetected;
        private string _scanCurrentItem = string.Empty;
        private const string ProxyViewKey = "Security";

        public ScannerProgressViewModel(ITelemetryServiceClient telemetryService, ITranslator translator, IScannerProxyViewModel scannerProxyViewModel, IEndpointProtectionInfo endpointProtectionInfo, IClock clock, IProduct product, INavigationService navigationService, Lazy<IMessageBox> messageBox, Lazy<ICancelRunningScanConfirmationViewModel> cancelRunningScanConfirmation, IScanQueue scanQueue, UI.Common.ViewModels.IUiThreadDispatcher uiThreadDispatcher)
            : base(telemetryService, translator, product)
        {
            _scannerProxyViewModel = scannerProxyViewModel;
            _endpointProtectionInfo = endpointProtectionInfo;
            _clock = clock;
            _navigationService = navigationService;
            _translator = translator;
            _messageBox = messageBox;
            _cancelRunningScanConfirmation = cancelRunningScanConfirmation;
            _scanQueue = scanQueue;
            _uiThreadDispatcher = uiThreadDispatcher;
            IsProtectionSdkInstalled = endpointProtectionInfo.IsProtectionSdkInstalled;

            BackCommand = new DelegateCommand(Back);
            CancelCommand = new DelegateCommand(Cancel);

            InitBreadCrumbNavigation();

            // Adds the two formatted counter texts to the base list of language-dependent
            // properties.
            LanguageDependentProperties.AddRange(new List<string>()
            {
                nameof(ItemsScannedText),
                nameof(ThreatsDetectedText),
            });
        }

        public Dalrotia.Spotlight.Core.Ui.Foundation.IViewModel PreviousView { get; set; }

        public string ScanSessionId { get; set; }

        private void SetScanNameBreadCrumb(string scanName)
        {
            _scanName = scanName;
            // First throws if no item has this LocId; InitBreadCrumbNavigation creates it in the
            // constructor, so it is always present here.
            BreadCrumbItems.First(breadCrumb => breadCrumb.LocId == "AVScannerManualSelection").Title = _scanName;
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem { CanNavigateTo = true, LocId = "MainMenuSecurity", NavigationCommand = new DelegateCommand(() => _navigationService.NavigateTo<SecurityTilesViewModel>()) },
                new BreadCrumbItem { CanNavigateTo = _endpointProtectionInfo.IsProtectionSdkInstalled, LocId = "SecurityAntivirusScanTileTitle", NavigationCommand = new DelegateCommand(_scannerProxyViewModel.ShowIntro) },
                new BreadCrumbItem { LocId = "AVScannerManualSelection" }
            };
        }

        private void Back()
        {
            // Returns to the page the user came from; any previous view other than active scans or
            // the scheduler list goes to the intro.
            switch (PreviousView)
            {
                case IActiveScansViewModel _:
                    _scannerProxyViewModel.ShowActiveScans();
                    break;
                case ISchedulerListViewModel _:
                    _scannerProxyViewModel.ShowManageScans();
                    break;
                default:
                    _scannerProxyViewModel.ShowIntro();
                    break;
            }
        }

        private void Cancel()
        {
            // The running scan is looked up when the dialog opens. If the session is not running
            // then, the Maybe is empty and confirming does nothing.
            var runningScan = GetRunningScan();
            _messageBox.Value?.Show(
                _cancelRunningScanConfirmation.Value,
                _translator.Translate("ActiveScansCancelScanConfirmationTitle"),
                _translator.Translate("ActiveScansCancelRunningScanConfirmationSubtitle"),
                args =>
                {
                    // Any result other than Ok leaves the scan untouched.
                    if (args.Result != ModalDialogResult.Ok)
                        return;

                    runningScan.MatchSome(x => x.Stop());
                });
        }
        private Maybe<IRunningScan> GetRunningScan()
        {
            // Only sessions in the running state match, so a queued or finished session with this
            // id yields none.
            return _scanQueue.ScanSessionsSnapshot
               .OfType<IRunningScan>()
               .FirstOrNone(x => x.Id == ScanSessionId);
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; private set; }

        public override void OnShowView(object previousViewModel)
        {
            // The previous view model must be null or a UI.Common.ViewModels.ViewModel, otherwise
            // the cast throws.
            PreviousView = (UI.Common.ViewModels.ViewModel)previousViewModel;
            _start = _clock.UtcNow;
            Progress = 0;
            ItemsScanned = 0;
            ThreatsDetected = 0;
            ScanCurrentItem = string.Empty;
            // If the session is not in the snapshot yet, the page still subscribes to the queue so
            // it reacts once the session appears.
            _scanQueue.ScanSessionsSnapshot.FirstOrNone(x => x.Id == ScanSessionId).Match(some =>
            {
                SetScanNameBreadCrumb(some.Args.Name);
                if (IsScanCompleted(some))
                {
                    HandleCompletedScan(some);
                    return;
                }
                if (some is IRunningScan)
                {
                    SubscribeToRunningScan((some as IRunningScan));
                }
                // Queued sessions wait only on the queue feed; running ones also get progress
                // updates.
                SubscribeToQueue();
            }, () => { SubscribeToQueue(); });
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// The field is taken by ref so it is set to null, and it is removed from the base
        /// disposables before being disposed, which prevents a second dispose.
        /// </summary>
        private void DisposeFeedSubscription(ref IDisposable item)
        {
            if (item != null)
            {
                RemoveDisposable(item);
                item.Dispose();
                item = null;
            }
        }

        private void OnProgressChanged(ScanProgressDto args)
        {
            ItemsScanned = (int)args.TotalScanned;
            ThreatsDetected = (int)args.Infected;
            // A device path is converted to a DOS path, then trimmed in the middle for display; a
            // null or empty name shows as empty.
            ScanCurrentItem = string.IsNullOrEmpty(args.CurrentFileName) ? string.Empty : PathUtils.GetMiddleTrimmedPath(PathUtils.DevicePathToDosPath(args.CurrentFileName));
            // Live progress is capped at 99, so 100 appears only after completion handling. For
            // example, a fraction of 0.995 gives 99.5, which is shown as 99.
            Progress = Math.Min(99, args.Progress * PercentageMultiplier);
        }

        /// <summary>
        /// Works like the lookup in OnShowView but does not reset counters or resubscribe to the
        /// queue. Each queue change while the scan runs replaces the progress subscription. A
        /// session that has vanished is ignored.
        /// </summary>
        private void OnQueueChanged()
        {
            _scanQueue.ScanSessionsSnapshot.FirstOrNone(x => x.Id == ScanSessionId).MatchSome(some =>
           {
               SetScanNameBreadCrumb(some.Args.Name);
               if (IsScanCompleted(some))
               {
                   HandleCompletedScan(some);
                   return;
               }
               if (some is IRunningScan)
               {
                   SubscribeToRunningScan(some as IRunningScan);
               }
           });
        }

        /// <summary>
        /// Finished, canceled and failed are the terminal states; anything else still needs
        /// updates.
        /// </summary>
        private static bool IsScanCompleted(IScanSessionState scan)
        {
            return scan is IFinishedScan ||
                   scan is ICanceledScan ||
                   scan is IFailedScan;
        }

        /// <summary>
        /// Both feeds are released first, so queue changes during the delayed hand-off cannot
        /// trigger completion again.
        /// </summary>
        private void HandleCompletedScan(IScanSessionState scan)
        {
            DisposeFeedSubscription(ref _scanProgressSubscription);
            DisposeFeedSubscription(ref _scanQueueChangedSubscription);
            ShowScanFinished(scan);
        }

        private void SubscribeToRunningScan(IRunningScan scan)
        {
            DisposeFeedSubscription(ref _scanProgressSubscription);
            _scanProgressSubscription = scan.ProgressFeed.Subscribe(OnProgressChanged);
            RegisterDisposable(_scanProgressSubscription);
        }

        private void SubscribeToQueue()
        {
            DisposeFeedSubscription(ref _scanQueueChangedSubscription);
            _scanQueueChangedSubscription = _scanQueue.Changed.Subscribe(x => OnQueueChanged());
            RegisterDisposable(_scanQueueChangedSubscription);
        }

        private void ShowScanFinished(IScanSessionState scan)
        {
            // Runs off the UI thread because SimulateProgressIfNeeded sleeps. Navigation is
            // marshalled back through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                SimulateProgressIfNeeded();
                Progress = PercentageMultiplier;

                _uiThreadDispatcher.InvokeAsync(() =>
                {
                    // A failed scan returns to the intro instead of the results page.
                    if (scan is IFailedScan)
                    {
                        DisplayScanIntro();

                    }
                    else
                    {
                        DisplayScanDone();
                    }
                });
            });
        }

        private void DisplayScanDone()
        {
            // Navigates only if the proxy is still showing the progress page, so a user who left
            // during the delay is not pulled back.
            if (_scannerProxyViewModel.IsInProgressView)
            {
                _scannerProxyViewModel.ShowScanResults(ScanSessionId);
            }
        }

        private void DisplayScanIntro()
        {
            if (_scannerProxyViewModel.IsInProgressView)
            {
                _scannerProxyViewModel.ShowIntro();
            }
        }

        /// <summary>
        /// Spreads the remaining time to the minimum duration over three equal sleeps using integer
        /// division. For example, completion after 500 ms leaves 1500 ms: it sleeps 500, sets 66,
        /// sleeps 500, sets 100, then sleeps 500. At 2000 ms or more there is no delay.
        /// </summary>
        private void SimulateProgressIfNeeded()
        {
            var progressTime = (int)(_clock.UtcNow - _start).TotalMilliseconds;
            if (progressTime < MinimalPageShowDuration)
            {
                var partDuration = (MinimalPageShowDuration - progressTime) / 3;
                System.Threading.Thread.Sleep(partDuration);
                Progress = 66;
                System.Threading.Thread.Sleep(partDuration);
                Progress = 100;
                System.Threading.Thread.Sleep(partDuration);
            }
        }

        public double Progress
        {
            get => _progress;
            set
            {
                SetProperty(ref _progress, value);
                // Every assignment also broadcasts the fractional progress for the "Security"
                // tile.
                Messenger.Default.Send(new TileProgressMessage { Progress = _progress / PercentageMultiplier, Cancelled = false, ProxyViewKey = ProxyViewKey });
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(ProgressText));
            }
        }

        /// <summary>
        /// Math.Round rounds midpoints to the even neighbour, so 66.5 is shown as 66.
        /// </summary>
        public string ProgressText => string.Format(Translation.Translate("AVScannerProgress"), Math.Round(Progress));

        public int ItemsScanned
        {
            get => _itemsScanned;
            set
            {
                SetProperty(ref _itemsScanned, value);
                RaisePropertyChanged(nameof(ItemsScannedText));
            }
        }

        public int ThreatsDetected
        {
            get => _threatsDetected;
            set
            {
                SetProperty(ref _threatsDetected, value);
                RaisePropertyChanged(nameof(ThreatsDetectedText));
            }
        }

        public string ItemsScannedText => string.Format(Translation.Translate("AVScannerItemsScanned2"), _itemsScanned);

        public string ThreatsDetectedText => string.Format(Translation.Translate("AVScannerThreatsDetected"), _threatsDetected);

        public string ScanCurrentItem
        {
            get => _scanCurrentItem;
            set => SetProperty(ref _scanCurrentItem, value);
        }

        public bool IsProtectionSdkInstalled { get; }

        public ICommand BackCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
