/*
 * Hosts the optimizer pages as an integrated tool under the performance view model, opening on
 * OptimizerStartViewModel. When the shown page changes, GetAnimationProperties takes the slide
 * direction from a fixed table that pairs two pages with Left or Right, and it always uses the
 * same animation type. OnHidingLeaveTool passes the leave step to the base class except while the
 * scanning or optimizing page is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    /// <summary>
    /// Internal view model handling all optimizer UI processings
    /// </summary>
    [ExportEx]
    [Navigation(typeof(PerformanceViewModel))]
    public class OptimizerViewModel : IntegratedToolProxyViewModel<IPerformanceViewModel>
    {
        /// <summary>
        /// List of all page definition for the different optimizing pages
        /// </summary>
        private readonly List<DirectionItem<Page>> _directionMap = new List<DirectionItem<Page>>
        {
            new DirectionItem<Page>(Page.SetupCategories, Page.Start, Direction.Left),
            new DirectionItem<Page>(Page.Start, Page.SetupCategories, Direction.Right),

            new DirectionItem<Page>(Page.Scanning, Page.Start, Direction.Left),

            new DirectionItem<Page>(Page.ResultOverview, Page.Start, Direction.Left),
            new DirectionItem<Page>(Page.ResultOverview, Page.ResultMainCategories, Direction.Right),

            new DirectionItem<Page>(Page.ResultMainCategories, Page.Start, Direction.Left),
            new DirectionItem<Page>(Page.ResultMainCategories, Page.ResultOverview, Direction.Left),
            new DirectionItem<Page>(Page.ResultMainCategories, Page.ResultCategories, Direction.Right),
            new DirectionItem<Page>(Page.ResultMainCategories, Page.ResultDetails, Direction.Right),

            new DirectionItem<Page>(Page.ResultCategories, Page.Start, Direction.Left),
            new DirectionItem<Page>(Page.ResultCategories, Page.ResultOverview, Direction.Left),
            new DirectionItem<Page>(Page.ResultCategories, Page.ResultMainCategories, Direction.Left),
            new DirectionItem<Page>(Page.ResultCategories, Page.ResultDetails, Direction.Right),

            new DirectionItem<Page>(Page.ResultDetails, Page.Start, Direction.Left),
            new DirectionItem<Page>(Page.ResultDetails, Page.ResultOverview, Direction.Left),
            new DirectionItem<Page>(Page.ResultDetails, Page.ResultMainCategories, Direction.Left),
            new DirectionItem<Page>(Page.ResultDetails, Page.ResultCategories, Direction.Left),

            new DirectionItem<Page>(Page.ResultDetailsStartup, Page.ResultMainCategories, Direction.Left),
            new DirectionItem<Page>(Page.ResultDetailsStartup, Page.ResultOverview, Direction.Left),
        };

        /// <summary>
        /// Defines all view optimization pages including 'done' which is a fixed page
        /// </summary>
        private enum Page
        {
            Start,
            SetupCategories,
            Scanning,

            /// <summary>
            /// The result pages form a drill-down chain: Overview, MainCategories, Categories,
            /// Details. In the direction map, every entry whose second page lies deeper in this
            /// chain than its first is Right, and every other result entry is Left.
            /// </summary>
            ResultOverview,
            ResultMainCategories,
            ResultCategories,
            ResultDetails,
            ResultDetailsStartup,

            /// <summary>
            /// Optimizing and Done appear in no entry of the direction map, so moves involving them
            /// get whatever GetDirection returns for an unlisted pair.
            /// </summary>
            Optimizing,
            Done
        }

        /// <summary>
        /// Only forwards its dependencies to the base class, because the direction map is
        /// initialised inline.
        /// </summary>
        public OptimizerViewModel(ITelemetryServiceClient telemetryService, ITranslator translator,
            IViewResolver viewResolver, IMainMenuModel mainMenuModel, IProduct product,
            IPerformanceViewModel performanceViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, performanceViewModel)
        {
        }

        /// <inheritdoc/>
        public override Type DefaultViewModel => typeof(OptimizerStartViewModel);

        /// <inheritdoc/>
        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // The map holds both (Start, SetupCategories, Right) and (SetupCategories, Start,
            // Left), so the two directions between the start page and category setup are opposite.
            direction = GetDirection(newView, _directionMap);
            // The animation kind does not depend on the page; only the direction varies.
            animation = AnimationType.NoSubscreenDirectional;
        }

        /// <summary>
        /// While a scan or optimization page is showing, the base leave handling is skipped. With
        /// any other page, or a null ActivePage (the null-conditional makes both type checks
        /// false), the base call runs.
        /// </summary>
        protected override void OnHidingLeaveTool()
        {
            if (ActivePage?.GetType() == typeof(OptimizerScanningViewModel) ||
                ActivePage?.GetType() == typeof(OptimizerOptimizingViewModel))
            {
                return;
            }

            base.OnHidingLeaveTool();
        }
    }
}
