/*
 * Runs the optimizer scan and shows its progress: on display it starts the master scanner service
 * on a thread-pool thread, then polls its status until progress passes 99.99 or the user cancels.
 * Each poll updates Progress on the UI thread, which refreshes the title, the description text and
 * a TileProgressMessage sent to the parent view. When the scan finishes it records ScanDuration
 * and picks the next page: no issues, the results overview, or (without the apprentice license
 * feature) a further query of free categories that decides between the two. The _task, _canceled
 * and _tokenSource fields are shared by the UI thread, the polling loop and CancelCommand.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    [Export]
    public sealed class OptimizerScanningViewModel : PerformanceViewModelBase, IDisposable
    {
        public object BreadCrumbProxyViewModel { get; private set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        /// <summary>
        /// Read by OptimizerResultOverviewViewModel when it sends its scan telemetry, so it holds
        /// the last completed scan's elapsed time.
        /// </summary>
        public TimeSpan ScanDuration { get; private set; } = TimeSpan.Zero;

        private readonly IMasterScannerServiceClient _masterScannerServiceClient;
        private readonly OptimizerViewModel _optimizerViewModel;
        private readonly IResultItemsServiceClient _resultItemsService;
        private readonly ITaskRunner _taskRunner;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;

        private readonly bool _bootOptimizerEnabled;

        private double _progress;
        private string _progressDescription;
        /// <summary>
        /// Junk bytes found so far, taken from the scanner statistics on each poll and used by
        /// UpdateProgressText.
        /// </summary>
        private long _foundItemsSize = 0;

        /// <summary>
        /// Expects a percentage from 0 to 100; the tile message gets a fraction, so 50 is sent as
        /// 0.5.
        /// </summary>
        public double Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                RaisePropertyChanged(nameof(Progress));
                RaisePropertyChanged(nameof(ProgressTitle));
                UpdateProgressText();

                // Dereferences _optimizerViewModel without a null check, unlike the other uses in
                // this class.
                Messenger.Default.Send(new TileProgressMessage
                {
                    Progress = (value / 100),
                    Cancelled = _canceled,
                    ProxyViewKey = GetViewKey(_optimizerViewModel.ParentViewModel.GetType())
                });
            }
        }

        /// <summary>
        /// One source per scan; CancelCommand cancels it to wake the polling loop out of its waits.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// Non-null while a scan and its polling chain are running; OnShowView uses it to avoid
        /// starting a second scan.
        /// </summary>
        private Task _task;
        private bool _canceled;

        /// <summary>
        /// While canceling shows the canceling text instead of the rounded percentage, so 42.6 is
        /// shown as 43.
        /// </summary>
        public string ProgressTitle
        {
            get
            {
                return _canceled
                    ? Translation.Translate("OptimizerOptimizeCanceling")
                    : string.Format(Translation.Translate("OptimizerScanProgress"), Math.Round(Progress));
            }
        }

        public string ProgressDescription
        {
            get => _progressDescription;
            set
            {
                _progressDescription = value;
                RaisePropertyChanged(nameof(ProgressDescription));
            }
        }

        public OptimizerScanningViewModel(
            IMasterScannerServiceClient masterScannerServiceClient,
            OptimizerViewModel optimizerViewModel,
            IReadOnlyProductFeatureSet featureSet,
            IResultItemsServiceClient resultItemsService,
            ITaskRunner taskRunner,
            ILicenseFeatureProvider licenseFeatureProvider,
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            UI.Common.Navigation.IViewResolver viewResolver,
            IProduct product
        )
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _masterScannerServiceClient = masterScannerServiceClient;
            _optimizerViewModel = optimizerViewModel;
            _resultItemsService = resultItemsService;
            _taskRunner = taskRunner;
            _licenseFeatureProvider = licenseFeatureProvider;
            _bootOptimizerEnabled = featureSet.Contains("IntegratedBootOptimizer") ?? false;

            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// Starts a new scan unless one is already running, so showing the page again during a scan
        /// only re-attaches the view.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            if (_task != null)
            {
                return;
            }

            // Clearing the overview's cached results forces it to query fresh categories when it
            // is next shown.
            ViewModel.GetViewModel<OptimizerResultOverviewViewModel>().OverallResults = null;
            _canceled = false;
            Progress = 0;
            _foundItemsSize = 0;

            UpdateProgressText();

            // Created before the chain starts, because ProgressTask waits on this source's handle.
            _tokenSource = new CancellationTokenSource();

            // Polling starts in a continuation of the start attempt and runs whatever that
            // attempt's outcome; the last continuation clears _task so the next OnShowView can
            // scan again.
            _task = _taskRunner.RunOnThreadPoolThread(() => StartScan())
                .ContinueWith(_ => ProgressTask())
                .ContinueWith(t =>
            {
                _task = null;
            });
        }

        /// <summary>
        /// Disposes the token source only on an explicit Dispose call, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            _tokenSource?.Dispose();
        }

        /// <summary>
        /// Calls Start up to six times (retries counts 2 through 7) until the service answers Ok.
        /// </summary>
        private async Task StartScan()
        {
            // retry startup if startup fails
            var response = EResponse.Error;
            for (var retries = 2; response != EResponse.Ok && retries <= 7; retries++)
            {
                var args = new MasterServiceStartArgs
                {
                    SessionId = Process.GetCurrentProcess().SessionId
                };
                response = _masterScannerServiceClient.Start(args).Response;

                if (response != EResponse.Ok)
                {
                    // Waits two seconds after each failed attempt; this delay ignores
                    // cancellation.
                    await _taskRunner.Delay(TimeSpan.FromSeconds(2), CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Polls the scanner until it finishes or the scan is canceled, then switches pages on the
        /// UI thread.
        /// </summary>
        private void ProgressTask()
        {
            var startTime = DateTime.Now;

            // Gives the service a second to begin; cancellation signals the handle, so the wait
            // ends early.
            _tokenSource.Token.WaitHandle.WaitOne(1000);

            do
            {
                var scanStatus = _masterScannerServiceClient.GetStatus();
                UiThreadDispatcher.Invoke(() =>
                {
                    var stats = scanStatus.Statistics;
                    // Display is held at 99 until the completion check below, so 100 appears only
                    // together with the page change.
                    Progress = stats.Progress > 99 ? 99 : stats.Progress;
                    _foundItemsSize = stats.Statistics.Find(item => item.Scanner == MasterServiceScanner.Junk).Value;
                });

                // Completion needs progress above 99.99 and no pending cancel; a cancel that
                // arrives at the same moment takes the canceled path instead.
                if (scanStatus.Statistics.Progress > 99.99 && !_canceled)
                {
                    ScanDuration = DateTime.Now - startTime;
                    UiThreadDispatcher.Invoke(() =>
                    {
                        Progress = 100;
                        ShowNextPage(scanStatus.Statistics);
                    });

                    return;
                }

                // Polls about every 300 ms, but returns at once when the token is canceled.
                _tokenSource.Token.WaitHandle.WaitOne(300);
            } while (!_canceled);

            // Reached only after a cancel: resets progress, which also sends a zero tile message,
            // and returns to the start page.
            UiThreadDispatcher.Invoke(() =>
            {
                Progress = 0;
                _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>();
            });
        }

        /// <summary>
        /// Picks the description from progress, the feature flag and the junk found so far.
        /// </summary>
        private void UpdateProgressText()
        {
            // Below 20 percent with the boot optimizer on, the text says it is looking for slow
            // apps even if junk is already known.
            if (Progress < 20 && _bootOptimizerEnabled)
            {
                ProgressDescription = Translation.Translate("OptimizerLookingForSlowApps");
            }
            else if (_foundItemsSize == 0)
            {
                ProgressDescription = Translation.Translate("OptimizerLookingForJunk");
            }
            else
            {
                // Formats the byte count with the shared file-size converter and the invariant
                // culture.
                ProgressDescription = string.Format(Translation.Translate("OptimizerJunkFound"), new UI.Styles.Converter.FileSizeConverter().Convert(_foundItemsSize, null, null, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        #region Commands

        /// <summary>
        /// Sets _canceled before cancelling the token, so the loop that wakes up sees the flag and
        /// leaves through the canceled path.
        /// </summary>
        public ICommand CancelCommand => GetCommand("CancelCommand", () =>
        {
            ProgressDescription = string.Empty;
            _canceled = true;
            RaisePropertyChanged(nameof(ProgressTitle));
            _masterScannerServiceClient.Cancel();
            _tokenSource?.Cancel();
        });

        #endregion Commands

        /// <summary>
        /// Same crumbs as the overview page, except the second item also carries the OptimizerStart
        /// view key.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.FlyoutMenu,
                    LocId = "MainMenuPerformance",
                    ViewKey = _optimizerViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "OptimizerStartPageTitle",
                    ViewKey = "OptimizerStart"
                }
            };
        }

        /// <summary>
        /// Chooses the page after a completed scan; it runs on the UI thread.
        /// </summary>
        private void ShowNextPage(MasterScannerStatistics stats)
        {
            // Sums every scanner's value; a total of zero or less means nothing was found.
            var issuesFound = stats.Statistics.Sum(item => item.Value);

            if (issuesFound <= 0)
            {
                Logger.Verbose("No issues found, showing all good");
                _optimizerViewModel?.SetActivePage<OptimizerNoIssuesViewModel>();
                return;
            }

            // Check for categories without license protection
            if (!_licenseFeatureProvider.HasFeature(LicenseFeature.OptimizerApprenticeFeatures))
            {
                // Without the apprentice feature, only categories that are not license protected
                // are checked, and the page switch happens in the callback.
                _resultItemsService.QueryCategoriesFinished += OnQueryCategoriesFinished;
                _resultItemsService.QueryCategories(new QueryCategoriesArgs
                {
                    Subset = CategoriesSubset.NotLicenseProtected
                });
                return;
            }

            Logger.Verbose("Issues found ({IssuesFound}), showing results", issuesFound);
            _optimizerViewModel?.SetActivePage<OptimizerResultOverviewViewModel>();
        }

        /// <summary>
        /// One-shot handler: unsubscribes first, then shows the overview if any free category has
        /// items, otherwise the no-issues page.
        /// </summary>
        private void OnQueryCategoriesFinished(object sender, QueryCategoriesResponseArgs e)
        {
            _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;

            // Show results if a free category has some items in it
            if (e.Categories.Any(category => category.ItemsCount > 0))
            {
                // The page switch is dispatched to the UI thread.
                Logger.Verbose("Free issues found, showing results");
                UiThreadDispatcher.Invoke(() =>
                {
                    _optimizerViewModel?.SetActivePage<OptimizerResultOverviewViewModel>();
                });
                return;
            }

            Logger.Verbose("No free issues found, showing upgrade");
            UiThreadDispatcher.Invoke(() =>
            {
                _optimizerViewModel?.SetActivePage<OptimizerNoIssuesViewModel>();
            });
        }
    }
}
