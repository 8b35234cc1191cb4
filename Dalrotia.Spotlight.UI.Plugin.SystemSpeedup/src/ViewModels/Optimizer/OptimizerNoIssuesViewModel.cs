using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Page shown to users without the Performance license feature: it summarises found junk size
    /// and startup apps and offers an upgrade, switching to the results overview once the license
    /// becomes paid.
    /// </summary>
    [Export]
    public class OptimizerNoIssuesViewModel : PerformanceViewModelBase
    {
        private readonly OptimizerViewModel _optimizerViewModel;
        private readonly IResultItemsServiceClient _resultItemsService;
        private readonly IUpsellFlow _upsellFlow;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly bool _bootOptimizerEnabled;

        public object BreadCrumbProxyViewModel { get; private set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public bool IsPaidVersion { get; private set; }
        public List<OverallResultItem> OverallResults { get; set; }

        public OptimizerNoIssuesViewModel(OptimizerViewModel optimizerViewModel,
            IResultItemsServiceClient resultItemsService,
            IReadOnlyProductFeatureSet featureSet,
            IUpsellFlow upsellFlow,
            ILicenseFeatureProvider licenseFeatureProvider,
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _optimizerViewModel = optimizerViewModel;
            _resultItemsService = resultItemsService;
            _upsellFlow = upsellFlow;
            _licenseFeatureProvider = licenseFeatureProvider;
            // A null answer from the feature set counts as disabled, so the startup-apps row stays
            // hidden unless the feature is known to be present.
            _bootOptimizerEnabled = featureSet.Contains("IntegratedBootOptimizer") ?? false;

            InitBreadCrumbNavigation();
        }

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            UpdateIsPaidVersion();
            // Subscribed on every show and removed in OnStartHidingView, so a license change only
            // switches pages while this view is visible.
            _licenseFeatureProvider.Updated += OnLicenseFeaturesUpdated;

            // Paid users never get here for long: the category query runs only for free users, and
            // the license handler moves paid users to the results page.
            if (!IsPaidVersion)
            {
                // The handler detaches itself on the first response, so each show subscribes again
                // before querying.
                _resultItemsService.QueryCategoriesFinished += OnQueryCategoriesFinished;
                _resultItemsService.QueryCategories(new QueryCategoriesArgs
                {
                    Subset = CategoriesSubset.ZeroTimeCallTime
                });
            }
        }

        public override void OnStartHidingView(object newViewModel)
        {
            _licenseFeatureProvider.Updated -= OnLicenseFeaturesUpdated;
            base.OnStartHidingView(newViewModel);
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

        /// <summary>
        /// Once paid, later license events are ignored, so a paid-to-free change does not bring
        /// this page back.
        /// </summary>
        private void OnLicenseFeaturesUpdated(object sender, EventArgs e)
        {
            if (IsPaidVersion)
            {
                return;
            }

            Logger.Debug("Got license change event");
            UpdateIsPaidVersion();

            if (IsPaidVersion)
            {
                // license changed to a paid license, show the results page instead.
                Logger.Verbose("License changed, showing results");
                // License events can arrive off the UI thread, and page switching must run on the
                // dispatcher.
                UiThreadDispatcher.Invoke(() =>
                {
                    _optimizerViewModel?.SetActivePage<OptimizerResultOverviewViewModel>();
                });
            }
        }

        private void UpdateIsPaidVersion()
        {
            IsPaidVersion = _licenseFeatureProvider.HasFeature(LicenseFeature.Performance);
            Logger.Debug("License is paid: {IsPaidVersion}", IsPaidVersion);
            // IsPaidVersion has a private setter without notification, so the change is raised
            // here by hand.
            RaisePropertyChanged(nameof(IsPaidVersion));
        }

        private void OnQueryCategoriesFinished(object sender, QueryCategoriesResponseArgs args)
        {
            // Unsubscribe first so a later query made by another screen cannot update this page's
            // results.
            _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;

            // A null response leaves OverallResults as it was, which is null if no earlier query
            // filled it.
            if (args == null)
            {
                return;
            }

            // Junk is reported as total bytes of file categories, while startup apps are reported
            // as an item count; for example two file categories of 100 and 300 bytes give a junk
            // value of 400.
            var total = args.Categories.Where(cat => cat.ItemType == ResultItemType.File).Sum(item => item.ItemsSize);
            var startups = args.Categories.Where(cat => cat.ItemType == ResultItemType.StartupApp)
                .Sum(item => item.ItemsCount);
            OverallResults = new List<OverallResultItem>
            {
                new OverallResultItem
                {
                    DescriptionLocId = "JunkResultsCategoryJunkDescription",
                    IsSize = true,
                    Value = total,
                }
            };

            if (_bootOptimizerEnabled)
            {
                OverallResults.Add(new OverallResultItem
                {
                    DescriptionLocId = "JunkResultsCategoryAppsDescription",
                    IsSize = false,
                    Value = startups,
                });
            }

            // The response may come on a service thread, so only the change notification is
            // marshalled to the UI thread.
            UiThreadDispatcher.Invoke(() => { RaisePropertyChanged(nameof(OverallResults)); });
        }

        public ICommand OkCommand
            => GetCommand(nameof(OkCommand), () => 
            { 
                _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>(); 
            }); 

        public ICommand UpgradeCommand 
            => GetCommand(nameof(UpgradeCommand), () => _upsellFlow.RunAsync(UrlSource.System_Cleaner_LicenseFeatures_SpeedUp));
    }
}
