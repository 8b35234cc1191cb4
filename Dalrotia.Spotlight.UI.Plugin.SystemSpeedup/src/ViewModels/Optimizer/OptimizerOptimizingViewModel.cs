using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.SmoothProgress;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Services;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Runs the cleaning: the smooth timer fills the first third of the bar, and real service
    /// progress takes over once it is higher; at the end the page moves to Done, or back to Start
    /// if cancelled.
    /// </summary>
    [Export]
    public sealed class OptimizerOptimizingViewModel : PerformanceViewModelBase
    {
        public TimeSpan OptimizingDuration { get; private set; } = TimeSpan.Zero;

        private readonly IMasterCleanerServiceClient _masterCleanerService;
        private readonly OptimizerViewModel _optimizerViewModel;
        private double _progress;
        private double _startProgress;
        private CancellationTokenSource _tokenSource;
        private SmoothProgressProvider _progressProvider;
        private Task _task;
        private bool _canceled;

        public OptimizerOptimizingViewModel(IMasterCleanerServiceClient masterCleanerService,
            OptimizerViewModel optimizerViewModel, ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver, IProduct product) : base(telemetryService, translationManager, viewResolver, product)
        {
            _masterCleanerService = masterCleanerService;
            // Subscribed once for the lifetime of this view model, so service progress events also
            // arrive while the page is hidden.
            _masterCleanerService.ProgressChanged += OnProgressChanged;
            _optimizerViewModel = optimizerViewModel;

            InitBreadCrumbNavigation();
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = base.Product.MainMenuStyle != MainMenuStyle.Menu,
                    LocId = "MainMenuPerformance",
                    ViewKey = _optimizerViewModel?.ParentDefaultViewKey,
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "OptimizerStartPageTitle",
                    ViewKey = "OptimizerStart"
                }
            };
        }

        public object BreadCrumbProxyViewModel { get; private set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(ProgressTitle));

                // The tile expects a fraction, so 0-100 is scaled to 0-1; the cancel flag sent is
                // the one set before this change.
                Messenger.Default.Send(new TileProgressMessage
                {
                    Progress = value / 100,
                    Cancelled = _canceled,
                    ProxyViewKey = GetViewKey(_optimizerViewModel.GetType())
                });
            }
        }

        public string ProgressTitle
        {
            get
            {
                // While cancellation is pending, the title shows a cancelling text instead of a
                // percentage.
                if (_tokenSource?.IsCancellationRequested == true)
                {
                    return Translation.Translate("OptimizerOptimizeCanceling");
                }

                return string.Format(Translation.Translate("OptimizerOptimizeProgress"), Math.Round(Progress));
            }
        }

        public ICommand CancelCommand => GetCommand(nameof(CancelCommand), () =>
        {
            // Cancel first so the command's can-execute turns false and the title switches to the
            // cancelling text before the service is told to stop.
            _tokenSource?.Cancel();
            CancelCommand.UpdateCommand();

            RaisePropertyChanged(nameof(ProgressTitle));
            _masterCleanerService.Cancel();
            _canceled = true;
        }, () => _tokenSource?.IsCancellationRequested == false);


        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // Showing the page again while a run is in progress does not start a second run.
            if (_task != null)
            {
                Logger.Warning("WaitAndUpdateProgress task is already running");
                return;
            }

            _canceled = false;
            // Results of an earlier run are cleared before the new run adds cleaned items.
            ViewModel.GetViewModel<OptimizerDoneViewModel>().CleanedItems.Clear();
            Progress = 0;

            // Smooth progress gives visible movement while the service has not yet reported
            // anything.
            _progressProvider = new SmoothProgressProvider(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(3));
            _progressProvider.ProgressChanged += OnSmoothProgressChanged;
            _progressProvider.Run();

            Logger.Verbose("Cleaning started");

            _masterCleanerService.Start(new MasterServiceStartArgs {SessionId = Process.GetCurrentProcess().SessionId});

            // The token source is created after the service starts, so a progress event with
            // Cancelled status that arrives before this line would find no token source.
            _tokenSource = new CancellationTokenSource();
            CancelCommand.UpdateCommand();

            // The continuation clears _task so that the next show can start a new run; it runs
            // whether the wait ends normally or by cancellation.
            _task = Task.Run(WaitAndUpdateProgress, _tokenSource.Token).ContinueWith(t => { _task = null; });
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            _tokenSource?.Dispose();
            _progressProvider?.Dispose();
        }

        private void OnSmoothProgressChanged(object sender, ProgressEventArgs e)
        {
            UiThreadDispatcher.Invoke(() =>
            {
                // Dividing by 3 keeps the smooth part in 0-33; for example, smooth progress 60
                // gives 20.
                _startProgress = e.Progress / 3;
                // Max keeps the bar from moving backwards when real progress is already further
                // along.
                Progress = Math.Max(_startProgress, Progress);
            });
        }

        private void WaitAndUpdateProgress()
        {
            var start = DateTime.Now;
            var status = _masterCleanerService.GetStatus();
            while (status.Response == EResponse.InProgress || status.Response == EResponse.NotYetStarted)
            {
                // Checks the status every 3 seconds; cancellation wakes the wait at once and ends
                // the loop after one last status read.
                var cancelled = _tokenSource.Token.WaitHandle.WaitOne(3000);

                status = _masterCleanerService.GetStatus();

                if (cancelled)
                {
                    break;
                }
            }

            // The duration covers only the waiting loop, measured with local wall-clock time.
            OptimizingDuration = DateTime.Now - start;

            Logger.Verbose("Cleaning finished (Cancelled: {Canceled}, Duration: {OptimizingDuration})", _canceled, OptimizingDuration);

            UiThreadDispatcher.Invoke(() =>
            {
                // Detached before the bar is set to 100 so a late smooth tick cannot change the
                // final value.
                _progressProvider.ProgressChanged -= OnSmoothProgressChanged;
                Progress = 100;

                if (_canceled)
                {
                    _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>();
                }
                else
                {
                    _optimizerViewModel?.SetActivePage<OptimizerDoneViewModel>();
                }

                // Cleared on the UI thread after navigation, which makes CancelCommand's
                // can-execute false until the next run.
                _tokenSource = null;
            });
        }

        private void OnProgressChanged(object sender, MasterCleanerProgressArgs e)
        {
            // Real progress never drops below the smooth starting value.
            UiThreadDispatcher.Invoke(() => { Progress = Math.Max(_startProgress, e.Progress); });
            if (e.Status == EResponse.Cancelled)
            {
                // A cancel reported by the service ends the wait loop the same way as the Cancel
                // command, but _canceled is not set, so the page still moves to Done.
                _tokenSource?.Cancel();
            }
        }
    }
}
