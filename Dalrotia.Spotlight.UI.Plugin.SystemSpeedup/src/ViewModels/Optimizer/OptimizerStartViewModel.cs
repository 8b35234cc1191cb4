using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Exported through MEF. This is the optimizer's first page: it lists the mandatory scan steps
    /// and leads to the scan or to the category setup.
    /// </summary>
    [Export]
    public class OptimizerStartViewModel : PerformanceViewModelBase
    {
        /// <summary>
        /// Internal placeholder class providing UI source step information for scanning.
        /// </summary>
        private class ScanItem : INotifyPropertyChanged
        {
            /// <summary>
            /// The related title string LocId
            /// </summary>
            public string TitleLocId { get; set; }
            /// <summary>
            /// The related description string LocId
            /// </summary>
            public string DescriptionLocId { get; set; }
            /// <summary>
            /// The title of the scan step
            /// </summary>
            public string Title => TranslationManager.Instance.Translate(TitleLocId);
            /// <summary>
            /// The description of the scan step
            /// </summary>
            public string Description => TranslationManager.Instance.Translate(DescriptionLocId);
            /// <summary>
            /// Marks the scan item as checked in the result list.
            /// </summary>
            /// <remarks>Currently all scan steps are mandatory: always true.</remarks>
            public bool IsChecked => true;

            /// <summary>
            /// Constructing the property changed forwarder.
            /// </summary>
            public ScanItem()
            {
                // Refresh the translated texts when the language changes
                TranslationManager.Instance.LanguageChanged += (sender, args) =>
                {
                    // Title and Description are translated on every read, so raising the change is
                    // enough to refresh them. The handler is never removed, so each item stays
                    // referenced by the translation manager.
                    FirePropertyChanged(nameof(Title));
                    FirePropertyChanged(nameof(Description));
                };
            }

            /// <summary>
            /// Gets fired on property updates.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises the property changed event.
            /// </summary>
            private void FirePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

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
        /// Contains view model data belonging to scanning source and its help texts
        /// </summary>
        public List<object> Items { get; set; } = new List<object>();


        /// <summary>
        /// The reference to the parent (the optimizer view model)
        /// </summary>
        private readonly OptimizerViewModel _optimizerViewModel;
        /// <summary>
        /// Used for back navigation
        /// </summary>
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Constructing
        /// </summary>
        /// <param name="optimizerViewModel">The referred optimizer</param>
        /// <param name="telemetryService"></param>
        /// <param name="translator"></param>
        /// <param name="navigationService"></param>
        /// <param name="product">The product this API runs with</param>
        public OptimizerStartViewModel(OptimizerViewModel optimizerViewModel, ITelemetryServiceClient telemetryService, ITranslator translator,
            IViewResolver viewResolver, INavigationService navigationService, IProduct product)
            : base(telemetryService, translator, viewResolver, product)
        {
            _optimizerViewModel = optimizerViewModel;
            _navigationService = navigationService;

            // Builds the ids OptimizerScanOption1Title through OptimizerScanOption3Description.
            // Adding a step means raising the bound and providing both texts for the new step.
            for (int i = 1; i <= 3; ++i)
            {
                // Items is typed as object so that the private ScanItem type can be exposed. The
                // view binds to it by property name.
                Items.Add(new ScanItem()
                {
                    TitleLocId = $"OptimizerScanOption{i}Title",
                    DescriptionLocId = $"OptimizerScanOption{i}Description",
                });
            }

            // Runs after the parent is stored. Here the parent is read with null checks, so a
            // missing parent leaves the proxy and the first view key null instead of throwing.
            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// Initializing the navigation on breadcrumb level. This is required to show the last element in the
        /// navigation hierarchy on view level and to navigate to its parents if there is any.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            // Set the view model providing the breadcrumb navigation
            // This will be set into the DataContext of the Breadcrumb view
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;

            // Only two levels here. This page is the last entry and cannot be navigated to.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem { CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.TopMenuStyle, LocId = "MainMenuPerformance", ViewKey = _optimizerViewModel?.ParentDefaultViewKey },
                new BreadCrumbItem { CanNavigateTo = false, LocId = "OptimizerStartPageTitle", ViewKey = "OptimizerStart" },
            };
        }

        /// <summary>
        /// Scan and options switch pages inside the optimizer; both do nothing without a parent.
        /// </summary>
        public ICommand ScanCommand => GetCommand(() => _optimizerViewModel?.SetActivePage<OptimizerScanningViewModel>());

        /// <summary>
        /// Unlike the other commands, this one leaves the optimizer entirely and goes back to the
        /// performance tiles through the navigation service.
        /// </summary>
        public ICommand BackCommand => GetCommand(() => _navigationService.NavigateTo<PerformanceTilesViewModel>());

        public ICommand ScanOptionsCommand => GetCommand(() => _optimizerViewModel?.SetActivePage<OptimizerSetupCategoriesViewModel>());
    }
}
