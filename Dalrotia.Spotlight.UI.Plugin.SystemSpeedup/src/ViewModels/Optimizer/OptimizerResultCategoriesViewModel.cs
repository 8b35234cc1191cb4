/*
 * Shows the items of one optimizer result category and reads everything it displays from the
 * Category object that a caller assigns. On each show it rebuilds a four-step breadcrumb trail.
 * DetailsCommand prepares the details page and switches to it, and BackCommand returns to the main
 * categories page. Page switches go through the shared OptimizerViewModel; when it is null, both
 * commands skip the switch. Category must be assigned before the page is shown, because OnShowView
 * and most getters dereference it.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Prism.Commands;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Common;
using System.Globalization;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Lists the items of one result category and opens the details page for items that have
    /// details.
    /// </summary>
    [ExportEx]
    public class OptimizerResultCategoriesViewModel : PerformanceViewModelBase
    {
        /// <summary>
        /// Parent view model that switches the active page; it also supplies the breadcrumb proxy
        /// and the default view key of the parent menu.
        /// </summary>
        private readonly OptimizerViewModel _optimizerViewModel;
        private CategoryItem _category;

        public OptimizerResultCategoriesViewModel(ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            OptimizerViewModel optimizerViewModel,
            IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _optimizerViewModel = optimizerViewModel;
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;

            // Title and Description are built from translated text, so they are registered as
            // language dependent.
            LanguageDependentProperties.Add(nameof(Title));
            LanguageDependentProperties.Add(nameof(Description));
        }

        public CategoryItem Category
        {
            get { return _category; }
            set
            {
                _category = value;
                // A null property name raises change for every binding, since all displayed values
                // come from Category.
                RaisePropertyChanged(null);
            }
        }

        public object BreadCrumbProxyViewModel { get; set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; set; }

        /// <summary>
        /// Category must be set before any of these getters run, or they throw.
        /// </summary>
        public string Title
        {
            get
            {
                // File categories show a formatted total size; other categories show the item
                // count in the same title template.
                if (Category.Unit == AmountUnit.Size)
                {
                    // The size is formatted with the invariant culture and no target type or
                    // converter parameter; the converter's result is then placed into the
                    // translated title template.
                    var sizeString = new FileSizeConverter().Convert(Category.TotalSize, null, null, CultureInfo.InvariantCulture);
                    return string.Format(Translation.Translate("OptimizerResultCategoryTitle"), sizeString, Category.Title);
                }
                else
                {
                    return string.Format(Translation.Translate("OptimizerResultCategoryTitle"), Category.TotalItems, Category.Title);
                }
            }
        }

        public string Description
        {
            get { return Category.Description; }
        }

        public List<CategoryItem> Categories
        {
            get { return Category.Items; }
        }

        public long SelectedItems
        {
            get { return Category.SelectedItems; }
        }

        public long FoundItems
        {
            get { return Category.TotalItems; }
        }

        public override void OnShowView(object previousViewModel)
        {
            // Built on every show because the last crumb depends on the category set before
            // showing.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The Performance crumb is clickable only when the product's main menu style
                    // is not Menu.
                    CanNavigateTo =  base.Product.MainMenuStyle != MainMenuStyle.Menu,
                    ViewKey = _optimizerViewModel?.ParentDefaultViewKey,
                    LocId = "MainMenuPerformance"
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    ViewKey = "OptimizerResultOverview",
                    LocId = "OptimizerStartPageTitle",
                    ProxyVm = _optimizerViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    ViewKey = "OptimizerResultMainCategories",
                    LocId = "OptimizerResultCategoriesBreadCrumb",
                    ProxyVm = _optimizerViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = Category.TitleId
                }
            };

            // BreadCrumbItems has a plain setter that raises no change notification, so the new
            // list is announced here together with the title and description.
            RaisePropertyChanged(nameof(BreadCrumbItems));
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Description));

            base.OnShowView(previousViewModel);
        }

        public ICommand DetailsCommand => GetCommand<object>(nameof(DetailsCommand), obj =>
        {
            // Any parameter that is not a CategoryItem, including null, is ignored.
            if (obj is CategoryItem cat)
            {
                // Items without details do nothing when clicked.
                if (cat.HasDetails)
                {
                    var viewModel = ViewModel.GetViewModel<OptimizerResultDetailsViewModel>();
                    // Category and crumbs are set before the page switches, so the details view
                    // shows with the right data.
                    viewModel.Category = cat;

                    // The second crumb uses this page's Category title, not the clicked item's,
                    // and leads back to this categories page; the clicked item becomes the details
                    // page's own category.
                    viewModel.PreviousViews = new List<BreadCrumbItem>
                    {
                        new BreadCrumbItem(null)
                        {
                            CanNavigateTo = base.Product.MainMenuStyle != MainMenuStyle.Menu,
                            LocId = "OptimizerResultCategoriesBreadCrumb",
                            ViewKey = "OptimizerResultMainCategories",
                            ProxyVm = _optimizerViewModel
                        },
                        new BreadCrumbItem(null)
                        {
                            CanNavigateTo = true,
                            LocId = Category.TitleId,
                            ViewKey = "OptimizerResultCategories",
                            ProxyVm = _optimizerViewModel
                        }
                    };

                    // When the parent is null, the details page still receives its category and
                    // crumbs, but the page does not switch.
                    _optimizerViewModel?.SetActivePage<OptimizerResultDetailsViewModel>();
                }
            }
        });

        /// <summary>
        /// Back always goes to the main categories page, whichever page was shown before.
        /// </summary>
        public ICommand BackCommand => GetCommand(nameof(BackCommand), () => { _optimizerViewModel?.SetActivePage<OptimizerResultMainCategoriesViewModel>(); });
    }
}
