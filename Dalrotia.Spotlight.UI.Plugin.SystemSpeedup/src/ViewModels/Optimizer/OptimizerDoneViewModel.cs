/*
 * Builds the optimizer's finished page. When the page is shown it queries the result-items service
 * for categories, turns the checked totals into rows in CleanedItems, and for unlicensed users
 * chains a paid-only query that chooses the upsell text and button. Each query first subscribes a
 * handler to QueryCategoriesFinished, and that handler unsubscribes itself when the response
 * arrives. _isPaidVersion comes from the license provider and decides which subset is queried,
 * whether the paid chain runs and whether AllDone is computed. _freeCategories carries the free
 * query's result into the paid handler, which reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    [Export]
    public sealed class OptimizerDoneViewModel : PerformanceViewModelBase
    {
        /// <summary>
        /// Byte count above which the high-size upsell text is used: 524288000 = 500 × 1024 × 1024.
        /// </summary>
        private const int CleaningPotentialSizeThreshold = 524288000;
        /// <summary>
        /// Item count above which the high-item upsell text is used, but only when the size
        /// threshold is not also exceeded.
        /// </summary>
        private const int CleaningPotentialItemThreshold = 500;

        private readonly IResultItemsServiceClient _resultItemsService;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IUpsellFlow _upsellFlow;
        private readonly OptimizerViewModel _optimizerViewModel;
        private bool _isPaidVersion;
        private bool _isShown;
        private string _upsellButtonTitle = string.Empty;

        /// <summary>
        /// Set by the free-only query and read by the paid handler, which checks whether the free
        /// categories still have their default selection.
        /// </summary>
        private List<ResultCategory> _freeCategories;

        public object BreadCrumbProxyViewModel { get; private set; }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public bool AllDone { get; set; }

        // Optimizer Done upsell
        public string OptimizerDoneUpsellText { get; set; }
        public string OptimizerDoneUpsellBtn { get; set; }

        /// <summary>
        /// Within this class AllDone is assigned only on the paid path, where the first term
        /// already hides the upsell.
        /// </summary>
        public bool ShowUpsell => !_isPaidVersion && !AllDone;

        public OptimizerDoneViewModel(IResultItemsServiceClient resultItemsService, ILicenseFeatureProvider licenseFeatureProvider, IUpsellFlow upsellFlow,
            OptimizerViewModel optimizerViewModel, ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver, IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _resultItemsService = resultItemsService;

            _licenseFeatureProvider = licenseFeatureProvider;
            // Lets a license change made while the page exists refresh the paid flag and
            // ShowUpsell.
            _licenseFeatureProvider.Updated += OnLicenseFeaturesUpdated;

            _upsellFlow = upsellFlow;

            _optimizerViewModel = optimizerViewModel;

            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// The license check is skipped once paid. A new category query runs when arriving from the
        /// optimizing page, so the page asks for a fresh cleanup summary at that point.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            _isShown = true;

            // Do not check again if paid
            if (!_isPaidVersion)
            {
                UpdateLicenseState();
            }

            if (previousViewModel is OptimizerOptimizingViewModel || CleanedItems == null)
            {
                // The handler is subscribed before the call so that the response cannot be missed.
                _resultItemsService.QueryCategoriesFinished += OnQueryCategoriesFinished;
                // Paid users get the Full subset in one query. Others get FreeOnly, and the
                // handler then chains a PaidOnly query for the upsell.
                _resultItemsService.QueryCategories(new QueryCategoriesArgs { Subset = _isPaidVersion ? CategoriesSubset.Full : CategoriesSubset.FreeOnly });
            }
        }

        public override void OnStartHidingView(object newViewModel)
        {
            _isShown = false;
            base.OnStartHidingView(newViewModel);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // The upsell strings are translated, so a language change reruns the paid query to
            // rebuild them. This is skipped when no upsell applies or the page is hidden.
            if (_isPaidVersion || !_isShown)
            {
                return;
            }
            _resultItemsService.QueryCategoriesFinished += OnQueryPaidCategoriesFinished;
            _resultItemsService.QueryCategories(new QueryCategoriesArgs { Subset = CategoriesSubset.PaidOnly });
        }

        public ObservableCollection<ResultCleaned> CleanedItems { get; } = new ObservableCollection<ResultCleaned>();

        private void OnLicenseFeaturesUpdated(object sender, EventArgs e)
        {
            Logger.Debug("Got license change event");
            UpdateLicenseState();
        }

        private void InitBreadCrumbNavigation()
        {
            // Both values come through null-conditionals, so a null optimizer view model leaves
            // the proxy and the first crumb's key null.
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // The Performance crumb is clickable only when the main menu style is not
                    // vertical.
                    CanNavigateTo = !Product.MainMenuStyle.Equals(Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.Vertical),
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

        private void UpdateLicenseState()
        {
            // The paid state is taken from the IdProtection feature. ShowUpsell is raised because
            // it depends on this flag.
            _isPaidVersion = _licenseFeatureProvider.HasFeature(LicenseFeature.IdProtection);
            Logger.Debug("License is paid: {IsPaidVersion}", _isPaidVersion);

            RaisePropertyChanged(nameof(ShowUpsell));
        }

        private void OnQueryCategoriesFinished(object sender, QueryCategoriesResponseArgs args)
        {
            // A one-shot handler. Without this line, the chained PaidOnly response would also
            // re-enter this method.
            _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;

            if (!_isPaidVersion)
            {
                _freeCategories = args.Categories;

                _resultItemsService.QueryCategoriesFinished += OnQueryPaidCategoriesFinished;
                _resultItemsService.QueryCategories(new QueryCategoriesArgs { Subset = CategoriesSubset.PaidOnly });
            }

            SendOptimizeTrackingEvent(args);

            // Checked != false counts both fully checked and null (partly checked) categories. For
            // example, SizeOnly categories of 300 (true), 200 (null) and 1000 (false) give 500.
            var freeCleaningSize = args.Categories.Sum(item => item.Backend == ResultItemBackend.SizeOnly && item.Checked != false ? item.ItemsCheckedSize : 0);
            var freeCleaningCount = args.Categories.Sum(item => (item.Backend == ResultItemBackend.Maintenance || item.Backend == ResultItemBackend.OptimizerService) && item.Checked != false ? item.ItemsChecked : 0);
            var storeAppsCount = args.Categories.Sum(item => item.Backend == ResultItemBackend.AppUnifier && item.Checked != false ? item.ItemsChecked : 0);

            var newCleanedItems = new List<ResultCleaned>();

            // A zero total adds no row, so CleanedItems can end up empty when nothing was cleaned.
            if (freeCleaningSize > 0)
            {
                newCleanedItems.Add(new ResultCleaned
                {
                    DescriptionLocId = "OptimizerDoneCleanedSize",
                    IsSize = true,
                    Value = freeCleaningSize
                });
            }
            if (freeCleaningCount > 0)
            {
                newCleanedItems.Add(new ResultCleaned
                {
                    DescriptionLocId = "OptimizerDoneCleanedMaintenance",
                    IsSize = false,
                    Value = freeCleaningCount
                });
            }
            if (storeAppsCount > 0)
            {
                newCleanedItems.Add(new ResultCleaned
                {
                    DescriptionLocId = "OptimizerDoneCleanedApps",
                    IsSize = false,
                    Value = storeAppsCount
                });
            }

            // The rows are built first and then swapped in on the UI thread, because CleanedItems
            // is an observable collection whose change notifications reach the view.
            UiThreadDispatcher.Invoke(() =>
            {
                CleanedItems.Clear();
                CleanedItems.AddRange(newCleanedItems);
            });

            if (_isPaidVersion)
            {
                // Set Optimizer Done page lock button state
                AllDone = args.Categories.All(item => item.Checked == item.DefaultChecked);
                RaisePropertyChanged(nameof(AllDone));
            }
        }

        private void SendOptimizeTrackingEvent(QueryCategoriesResponseArgs args)
        {
            // A missing preset or view-model selection counts as Custom, because only an exact
            // Recommended match picks Recommended.
            var presetType = ViewModel.GetViewModel<OptimizerResultMainCategoriesViewModel>().SelectedPreset?.Preset;
            // Space sums the checked size of every category not explicitly unchecked and divides
            // by 1024 twice to get megabytes. Issues and Apps are always sent as 0.
            TelemetryService.OptimizerOptimize(new TelemetryOptimizerArgs
            {
                Selection = presetType == Preset.Recommended
                    ? OptimizerSelection.Recommended
                    : OptimizerSelection.Custom,
                Statistics = new OptimizerStatistics
                {
                    Space = args.Categories.Sum(item => item.Checked == false ? 0 : item.ItemsCheckedSize) / 1024 / 1024,
                    Issues = 0,
                    Apps = 0
                },
                Duration = ViewModel.GetViewModel<OptimizerOptimizingViewModel>().OptimizingDuration
            });
        }

        private void OnQueryPaidCategoriesFinished(object sender, QueryCategoriesResponseArgs args)
        {
            // A one-shot unsubscribe, so later free-path or language-change queries each subscribe
            // again.
            _resultItemsService.QueryCategoriesFinished -= OnQueryPaidCategoriesFinished;

            // The low-upsell text and the "unlock" telemetry title are the defaults. The high
            // variants below replace them only when both the free and paid selections are
            // untouched and a threshold is exceeded.
            OptimizerDoneUpsellText = Translation.Translate("OptimizerDoneLowUpsellText");
            OptimizerDoneUpsellBtn = Translation.Translate("OptimizerDoneLowUpsellBtn");
            _upsellButtonTitle = "unlock";

            if (_freeCategories.All(item => item.Checked == item.DefaultChecked))
            {
                // In case of default selection
                if (args.Categories.All(item => item.Checked == item.DefaultChecked))
                {
                    // The potential uses every paid category's full ItemsSize and ItemsCount,
                    // whether or not the category is checked.
                    var totalCleanupPotential = args.Categories.Sum(item => item.ItemsSize);
                    var totalCleanupPotentialItems = args.Categories.Sum(item => item.ItemsCount);
                    var sizeExceededThreshold = totalCleanupPotential > CleaningPotentialSizeThreshold;
                    var countExceededThreshold = totalCleanupPotentialItems > CleaningPotentialItemThreshold;

                    // Size takes priority over count. For example, 600 MiB and 800 items gives the
                    // size text, 100 MiB and 800 items gives the item text, and 100 MiB and 300
                    // items keeps the low text.
                    if (sizeExceededThreshold)
                    {
                        var converter = new FileSizeConverter();
                        // FileSizeConverter formats the byte total with the invariant culture
                        // before it goes into the translated placeholder.
                        OptimizerDoneUpsellText = string.Format(Translation.Translate("OptimizerDoneHighSizeUpsellText"), converter.Convert(totalCleanupPotential, typeof(object), null, CultureInfo.InvariantCulture));
                    }
                    else if (countExceededThreshold)
                    {
                        OptimizerDoneUpsellText = string.Format(Translation.Translate("OptimizerDoneHighItemUpsellText"), totalCleanupPotentialItems);
                    }

                    if (countExceededThreshold || sizeExceededThreshold)
                    {
                        OptimizerDoneUpsellBtn = Translation.Translate("OptimizerDoneHighUpsellBtn");
                        // The title sent with the upsell telemetry records which button variant
                        // the user saw.
                        _upsellButtonTitle = "optimize_rest";
                    }
                }
            }

            // These are plain auto-properties, so both changes must be raised here for the view to
            // update.
            RaisePropertyChanged(nameof(OptimizerDoneUpsellText));
            RaisePropertyChanged(nameof(OptimizerDoneUpsellBtn));
        }

        public ICommand OkCommand => GetCommand(
            nameof(OkCommand),
            () =>
            {
                // Returns the optimizer to its start page. SkipCommand does the same.
                _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>();
            });

        public ICommand UpsellCommand => GetCommand(
            nameof(UpsellCommand),
            () =>
            {
                // Records the current button title before starting the purchase flow for the
                // SmartOptimizerDone source.
                TelemetryService.OptimizerUpsell(new TelemetryOptimizerUpsellArgs { ButtonTitle = _upsellButtonTitle });
                _upsellFlow.RunAsync(UrlSource.SmartOptimizerDone);
            });

        public ICommand SkipCommand => GetCommand(
            nameof(SkipCommand),
            () =>
            {
                // Behaves exactly like OkCommand and leads back to the start page.
                _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>();
            });
    }
}
