/*
 * Shows the summary page after an optimizer scan: on display it asks the result-items service for
 * every category and waits for the QueryCategoriesFinished callback. The callback sends a scan
 * telemetry event, builds OverallResults (a junk-size tile, plus a startup-apps tile when the
 * IntegratedBootOptimizer feature is on) and passes the same categories to
 * OptimizerResultMainCategoriesViewModel. OptimizerScanningViewModel clears OverallResults before
 * each scan, which forces a fresh query the next time this page is shown. The commands switch the
 * parent OptimizerViewModel to the optimizing, review or start page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    [Export]
    public class OptimizerResultOverviewViewModel : PerformanceViewModelBase
    {
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public object BreadCrumbProxyViewModel { get; private set; }

        private readonly IResultItemsServiceClient _resultItemsService;
        private readonly OptimizerViewModel _optimizerViewModel;
        private readonly IImagePathProvider _imagePathProvider;

        /// <summary>
        /// Fixed at construction, so the startup tile's presence cannot change for the lifetime of
        /// this instance.
        /// </summary>
        private readonly bool _bootOptimizerEnabled;
        private bool _optimizeEnabled = true;

        /// <summary>
        /// Setting this re-evaluates OptimizeCommand's can-execute state, so the Optimize button
        /// enables or disables at once.
        /// </summary>
        public bool OptimizeEnabled
        {
            get => _optimizeEnabled;
            set
            {
                _optimizeEnabled = value;
                OptimizeCommand.UpdateCommand();
            }
        }

        public OptimizerResultOverviewViewModel(
            IResultItemsServiceClient resultItemsService,
            OptimizerViewModel optimizerViewModel,
            IReadOnlyProductFeatureSet featureSet,
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            UI.Common.Navigation.IViewResolver viewResolver,
            IProduct product,
            IImagePathProvider imagePathProvider
        )
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _resultItemsService = resultItemsService;
            _optimizerViewModel = optimizerViewModel;
            _imagePathProvider = imagePathProvider;
            // Contains yields a nullable bool here, and a null answer counts as the feature being
            // off.
            _bootOptimizerEnabled = featureSet.Contains("IntegratedBootOptimizer") ?? false;

            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// Re-queries only when needed, so returning from the review page keeps the current
        /// results.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // The query runs when arriving from the scanning or no-issues page, or when nothing is
            // cached; with a null previous view model both name checks pass, so only
            // OverallResults decides.
            if (previousViewModel?.GetType().Name != "OptimizerScanningViewModel"
                && previousViewModel?.GetType().Name != "OptimizerNoIssuesViewModel"
                && OverallResults != null)
            {
                return;
            }

            // Subscribes before starting the query, and the handler unsubscribes itself, so each
            // query triggers one callback.
            _resultItemsService.QueryCategoriesFinished += OnQueryCategoriesFinished;
            _resultItemsService.QueryCategories(new QueryCategoriesArgs
            {
                Subset = CategoriesSubset.All
            });
        }

        /// <summary>
        /// Null means no results have been loaded yet; OnShowView relies on this to decide whether
        /// to query.
        /// </summary>
        public List<OverallResultItem> OverallResults { get; set; } = null;

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // The first crumb links back to the performance page except with the flyout
                    // main-menu style.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.FlyoutMenu,
                    LocId = "MainMenuPerformance",
                    ViewKey = _optimizerViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "OptimizerStartPageTitle",
                }
            };
        }

        /// <summary>
        /// Builds the summary tiles from the returned categories and raises the change notification
        /// that refreshes the view.
        /// </summary>
        private void OnQueryCategoriesFinished(object sender, QueryCategoriesResponseArgs args)
        {
            // Detaching first keeps later responses for other subscribers from re-running this
            // handler.
            _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;

            // A null response leaves OverallResults unchanged and sends no telemetry.
            if (args == null)
            {
                return;
            }

            SendTrackingEvent(args);

            // For example, two Junk categories of 100 and 250 bytes give junkSize 350, while
            // Startup categories contribute item counts rather than sizes.
            var junkSize = args.Categories.Where(cat => cat.ItemType == ResultItemType.Junk).Sum(item => item.ItemsSize);
            var startupCount = args.Categories.Where(cat => cat.ItemType == ResultItemType.Startup).Sum(item => item.ItemsCount);

            // The junk tile is shown as a size (IsSize true); the startup tile, when added, is
            // shown as a plain count.
            OverallResults = new List<OverallResultItem>
            {
                new OverallResultItem
                {
                    DescriptionLocId = "JunkResultsCategoryJunkDescription",
                    Icon = _imagePathProvider.GetImagePath("imgResultJunk"),
                    IsSize = true,
                    Value = junkSize,
                    IconMargin = new Thickness(0),
                }
            };

            // Uses the same feature flag as the scanning page's "slow apps" progress text.
            if (_bootOptimizerEnabled)
            {
                OverallResults.Add(new OverallResultItem
                {
                    DescriptionLocId = "JunkResultsCategoryAppsDescription",
                    Icon = _imagePathProvider.GetImagePath("imgResultStartup"),
                    IsSize = false,
                    Value = startupCount,
                    IconMargin = new Thickness(0),
                });
            }

            // OverallResults is replaced rather than changed in place, so bindings only update
            // through this notification, which is raised on the UI thread.
            UiThreadDispatcher.Invoke(() => { RaisePropertyChanged(nameof(OverallResults)); });
            // Gives the review page the same category data, so opening it through ReviewCommand
            // needs no new query.
            ViewModel.GetViewModel<OptimizerResultMainCategoriesViewModel>().SetCategories(args.Categories);
        }

        /// <summary>
        /// Reports the scan's space total in megabytes together with the duration measured by the
        /// scanning page.
        /// </summary>
        private void SendTrackingEvent(QueryCategoriesResponseArgs args)
        {
            // Space is the summed ItemsSize divided by 1024 twice; for example 3,145,728 bytes
            // gives 3, and Issues and Apps are always sent as 0.
            TelemetryService.OptimizerScan(new TelemetryOptimizerArgs
            {
                Statistics = new OptimizerStatistics
                {
                    Space = args.Categories.Sum(item => item.ItemsSize) / 1024 / 1024,
                    Issues = 0,
                    Apps = 0
                },
                Duration = ViewModel.GetViewModel<OptimizerScanningViewModel>().ScanDuration,
                Selection = OptimizerSelection.Recommended
            });
        }

        #region Commands

        /// <summary>
        /// Can execute only while OptimizeEnabled is true.
        /// </summary>
        public ICommand OptimizeCommand => GetCommand("OptimizeCommand", () =>
        {
            _optimizerViewModel?.SetActivePage<OptimizerOptimizingViewModel>();
        }, () => OptimizeEnabled);
        /// <summary>
        /// Opens the detailed category list that was filled in OnQueryCategoriesFinished.
        /// </summary>
        public ICommand ReviewCommand => GetCommand("ReviewCommand", () =>
        {
            _optimizerViewModel?.SetActivePage<OptimizerResultMainCategoriesViewModel>();
        });
        /// <summary>
        /// Returns to the optimizer start page without clearing OverallResults.
        /// </summary>
        public ICommand CancelCommand => GetCommand("CancelCommand", () =>
        {
            _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>();
        });

        #endregion Commands
    }
}
