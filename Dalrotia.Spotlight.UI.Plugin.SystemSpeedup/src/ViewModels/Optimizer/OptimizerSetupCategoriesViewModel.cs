using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Exported through MEF. This is the page where the user picks which cleanup categories to
    /// include before optimizing.
    /// </summary>
    [Export]
    public class OptimizerSetupCategoriesViewModel : PerformanceViewModelBase
    {
        /// <summary>
        /// It holds the data belonging to all categories and is the root element, holding all children
        /// </summary>
        private readonly CategoryItem _rootCategoryItem = new CategoryItem();

        /// <summary>
        /// Contains the view model used for breadcrumb navigation
        /// </summary>
        public object BreadCrumbProxyViewModel { get; private set; }
        /// <summary>
        /// Holding the necessary data for breadcrumb navigation
        /// </summary>
        public List<BreadCrumbItem> BreadCrumbItems
        {
            get; private set;
        }

        /// <summary>
        /// The reference to the parent (the optimizer view model)
        /// </summary>
        private readonly OptimizerViewModel _optimizerViewModel;

        /// <summary>
        /// Constructing
        /// </summary>
        /// <param name="optimizerViewModel">The referred optimizer</param>
        /// <param name="telemetryService"></param>
        /// <param name="translationManager"></param>
        public OptimizerSetupCategoriesViewModel(OptimizerViewModel optimizerViewModel, ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager, IViewResolver viewResolver, IProduct product)
            : base(telemetryService, (ITranslator)translationManager, viewResolver, product)
        {
            // Stored before the breadcrumbs are built, because InitBreadCrumbNavigation reads it
            // without a null check. A null parent throws there.
            _optimizerViewModel = optimizerViewModel;

            InitBreadCrumbNavigation();

            // The flag is static and affects every CategoryItem. It is off only while the tree is
            // built, so marking the prepared items as checked raises no warning. It is switched
            // back on right after.
            CategoryItem.WarnOnCheckingUnrecommended = false;

            LoadTestData();

            CategoryItem.WarnOnCheckingUnrecommended = true;
        }

        /// <summary>
        /// Initializing the navigation on breadcrumb level. This is required to show the last element in the
        /// navigation hierarchy on view level and to navigate to its parents if there is any.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            // Set the view model providing the breadcrumb navigation
            // This will be set into the DataContext of the Breadcrumb view
            BreadCrumbProxyViewModel = _optimizerViewModel.ParentViewModel;

            // The last entry is this page and can never be navigated to. The middle entry carries
            // the optimizer as proxy, so stepping back stays inside the optimizer. The first entry
            // is navigable only outside the top menu style.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                // Start of the process
                new BreadCrumbItem { CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.TopMenuStyle, LocId = "MainMenuPerformance", ViewKey = _optimizerViewModel.ParentDefaultViewKey },
                new BreadCrumbItem { CanNavigateTo = true, ViewKey = nameof(OptimizerStartViewModel), LocId = "OptimizerStartPageTitle", ProxyVm = _optimizerViewModel },
                // This view
                new BreadCrumbItem { CanNavigateTo = false, LocId = "OptimizerSetupCategoriesBreadCrumb" }
            };
        }

        /// <summary>
        /// Both commands do nothing when there is no parent optimizer.
        /// </summary>
        public ICommand OkCommand => GetCommand(() => _optimizerViewModel?.SetActivePage<OptimizerOptimizingViewModel>());

        public ICommand BackCommand => GetCommand(() => _optimizerViewModel?.SetActivePage<OptimizerStartViewModel>());

        /// <summary>
        /// The root itself is never shown; only its direct children are bound.
        /// </summary>
        public List<CategoryItem> Categories => _rootCategoryItem.Items;

        #region Helpers

        /// <summary>
        /// Helper for data preparation
        /// </summary>
        private void LoadTestData()
        {
            // Each entry is (hierarchy level, name), listed depth first. A level 1 entry belongs
            // to the nearest level 0 entry above it.
            var testData = new List<(int, string)>
            {
                (0, "Space to free up"),
                (1, "System junk"),
                (1, "Application junk"),
                (1, "Recycle bin"),
                (1, "Downloads folder"),
                (0, "Maintenance optimizations"),
                (1, "Browser junk"),
                (1, "Broken registry entries"),
                (0, "Apps slowing you down"),
            };

            // The stack holds the ancestors of current. The first entry must be level 0, because
            // descending takes the last child of current. Levels may rise by only one per entry,
            // because each rise descends only one node.
            var itemStack = new Stack<CategoryItem>();
            var prevLevel = 0;
            var current = _rootCategoryItem;
            foreach (var item in testData)
            {
                // Do we have a new hierarchical level due to the new element?
                if (item.Item1 > prevLevel)
                {
                    // Current items need to be parent
                    itemStack.Push(current);
                    // Use the latest parent
                    current = current.Items.Last();
                    prevLevel = item.Item1;
                }

                // Do we switched back to an existing hierarchical level due to the new element?
                if (prevLevel > item.Item1)
                {
                    // Walk back and get the parents
                    while (current.HierarchyLevel > item.Item1)
                        current = itemStack.Pop();
                    prevLevel = item.Item1;
                }

                // Create the element with all constructor parameters, reducing the sorting cost and avoiding side effects in the meantime
                var newItem = new CategoryItem(null, item.Item2, ResultItemBackend.Undefined, CategoryWarning.Undefined,
                    prevLevel == 0 ? _rootCategoryItem : current)
                {
                    IsChecked = true,
                    IsRecommended = true
                };
                // And add it to its parent
                current.Items.Add(newItem);
            }
        }

        #endregion
    }
}
