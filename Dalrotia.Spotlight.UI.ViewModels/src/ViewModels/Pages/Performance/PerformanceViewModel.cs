/*
 * Container page for the Performance category that hosts its sub-pages. It picks the page to show
 * first from the product's main menu style and chooses the transition animation when the shown
 * page changes. With the ToolsList menu style, the first page is SmartScanViewModel and
 * transitions have no animation. Otherwise the page slides left, and it moves outward only when
 * returning to the tiles page from one of the listed tool views.
 */
using System;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance
{
    [ExportEx]
    [ExportEx(typeof(IPerformanceViewModel))]
    [NavigationAttribute(Category.Performance)]
    public class PerformanceViewModel : ToolTilesProxyViewModel, IPerformanceViewModel
    {
        private readonly IViewResolver _viewResolver;
        private readonly IProduct _product;
        /// <summary>
        /// Type names of the active view. Leaving one of these for the tiles page gives the outward
        /// animation.
        /// </summary>
        private readonly string[] _viewKeys = { "Optimizer", "DuplicateFileFinder", "DriverUpdater", "GameBooster" };

        public override Type DefaultViewModel { get; } = typeof(PerformanceTilesViewModel);

        public PerformanceViewModel(
            ITelemetryServiceClient telemetryService, 
            ITranslationManager translationManager, 
            IViewResolver viewResolver, 
            INavigationService navigationService,
            IProduct product) 
            : base(telemetryService, translationManager, viewResolver, navigationService, product)
        {
            _viewResolver = viewResolver;
            _product = product;
            // The ToolsList style replaces the tiles page as the default with the SmartScan page.
            if (product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                DefaultViewModel = typeof(SmartScanViewModel);
            }
        }
        
        /// <summary>
        /// The ToolsList check comes first, so it overrides every other rule.
        /// </summary>
        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            if (_product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                direction = Direction.Out;
                animation = AnimationType.None;
                return;
            }

            // A null view gives a null name, which never equals the tiles key, so the default
            // In/Left is used.
            var newViewType = newView?.GetType().Name;
            if (newViewType == _viewResolver.GetViewKey<PerformanceTilesViewModel>())
            {
                // Going back to the tiles page from any other view still slides inward.
                if (_viewKeys.Contains(ActivePageView?.GetType().Name))
                {
                    direction = Direction.Out;
                    animation = AnimationType.Left;
                    return;
                }
            }
            
            direction = Direction.In;
            animation = AnimationType.Left;
        }
    }
}
