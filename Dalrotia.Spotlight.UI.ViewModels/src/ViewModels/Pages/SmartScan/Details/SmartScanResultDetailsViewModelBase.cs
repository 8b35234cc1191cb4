/*
 * Base for SmartScan issue detail pages. Show selects the matching finding from the scan result
 * and navigates to the concrete page. OnShowView then builds the breadcrumb trail, using the
 * source and finding stored by Show. The back command returns to the last crumb that can be
 * navigated to. Leaving for a view outside SmartScan raises the SmartScan menu notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details
{
    public abstract class SmartScanResultDetailsViewModelBase : ViewModel, ISmartScanResultDetailsViewModel
    {
        private readonly ISmartScanResult _smartScanResult;
        private readonly IMainMenuNotification _menuNotification;
        private readonly IProduct _product;
        private readonly IViewResolver _viewResolver;
        private DetailsSource _source;
        private FindingViewModelBase _findingViewModel;

        protected SmartScanResultDetailsViewModelBase(ISmartScanResult smartScanResult, IMainMenuNotification menuNotification, IProduct product, IViewResolver viewResolver, ITelemetryServiceClient telemetry, ITranslator translator)
            : base(telemetry, translator)
        {
            _smartScanResult = smartScanResult;
            _menuNotification = menuNotification;
            _product = product;
            _viewResolver = viewResolver;

            // Lists the two text properties by name as language-dependent. The strings must match
            // the property names below.
            LanguageDependentProperties.AddRange(new[]
            {
                "IssueTitle", "IssueDescription",
            });
        }

        public static ProxyViewModel ProxyViewModel => GetViewModel<SmartScanViewModel>();

        public List<BreadCrumbItem> BreadCrumbs
        {
            get => GetProperty<List<BreadCrumbItem>>();
            private set => SetProperty(value);
        }

        /// <summary>
        /// Null until Show has selected a finding.
        /// </summary>
        public string IssueTitle => _findingViewModel?.Label;

        public string IssueDescription => _findingViewModel?.Description;

        /// <summary>
        /// Example: with the source set to Categories and a menu that is not ToolsList, the crumbs
        /// are results (navigable), review (navigable) and issue (not navigable), so it returns to
        /// the review page.
        /// </summary>
        public ICommand BackCommand => GetCommand(nameof(BackCommand), () =>
        {
            // Goes back to the last crumb that can be navigated to. With the ToolsList menu and no
            // Categories source, no crumb qualifies and the scan results crumb is used.
            var viewKey = BreadCrumbs.Where(crumb => crumb.CanNavigateTo).Select(crumb => crumb.ViewKey).DefaultIfEmpty(BreadCrumbs[0].ViewKey).Last();
            // The telemetry button name is built from the target key, e.g.
            // "smart_scan_go_back_to_" followed by the view key.
            TelemetryService.ButtonClick($"smart_scan_go_back_to_{viewKey}");
            GetViewModel<SmartScanViewModel>().SetActivePage(viewKey);
        });

        protected IssueType? IssueType => _findingViewModel?.IssueType;

        /// <summary>
        /// Unsupported types are ignored without error.
        /// </summary>
        public void Show(IssueType issueType, DetailsSource source)
        {
            if (!Supports(issueType))
                return;

            _source = source;
            // First throws if the scan result has no finding of this type. The source and finding
            // must be stored before NavigateToSelf, because OnShowView reads both when building
            // the breadcrumbs.
            _findingViewModel = _smartScanResult.AllFindings.First(finding => finding.IssueType == issueType);

            NavigateToSelf();
        }

        public abstract bool Supports(IssueType issueType);

        public override void OnShowView(object previousViewModel)
        {
            // Only a previous categories page can report that it is on the done page. Any other
            // previous view, or null, gives false.
            var isOnDonePage = (previousViewModel as SmartScanResultCategoriesViewModel)?.IsOnDonePage ?? false;
            BreadCrumbs = CreateBreadcrumbs(isOnDonePage);
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            var active = GetViewModelShortName(newViewModel?.ToString());
            // only show the notification if we are not navigating between different Smartscan views
            if (!active.StartsWith(nameof(SmartScan), StringComparison.InvariantCultureIgnoreCase))
            {
                _menuNotification.ShowNotification(typeof(SmartScanViewModel));
            }

            // The base hiding logic runs after the notification decision.
            base.OnStartHidingView(newViewModel);
        }

        protected abstract void NavigateToSelf();

        /// <summary>
        /// The first crumb points to the done page or the overview, and it can only be navigated to
        /// outside the ToolsList style. The review crumb is added only for the Categories source.
        /// The last crumb names the issue, cannot be navigated to, and gets its LocId by appending
        /// the issue type's text; when no finding is set, it appends an empty string.
        /// </summary>
        private List<BreadCrumbItem> CreateBreadcrumbs(bool isOnDonePage)
        {
            var crumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = _product.MainMenuStyle != MainMenuStyle.ToolsList,
                    LocId = "SmartScanResultBreadCrumbScanResults",
                    ViewKey = isOnDonePage ? _viewResolver.GetViewKey<SmartScanDoneViewModel>() : _viewResolver.GetViewKey<SmartScanResultOverviewViewModel>()
                }
            };
            if (_source == DetailsSource.Categories)
            {
                crumbs.Add(new BreadCrumbItem()
                {
                    CanNavigateTo = true,
                    LocId = "SmartScanResultBreadCrumbReviewDetails",
                    ViewKey = _viewResolver.GetViewKey<SmartScanResultCategoriesViewModel>()
                });
            }

            crumbs.Add(new BreadCrumbItem
            {
                CanNavigateTo = false,
                LocId = $"SmartScanResultIssueCategoryTitle{IssueType}"
            });

            return crumbs;
        }
    }
}
