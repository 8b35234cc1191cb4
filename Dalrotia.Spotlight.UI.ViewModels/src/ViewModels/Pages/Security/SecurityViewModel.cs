/*
 * Container page for the Security category. It picks the page to show first from the product's
 * main menu style and chooses transition animations. With the ToolsList style, SmartScanViewModel
 * is shown first and transitions are not animated. Otherwise, going to the tiles page slides out
 * and every other page slides in.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security
{
    [ExportEx]
    [ExportEx(typeof(ISecurityViewModel))]
    [NavigationAttribute(Category.Security)]
    public class SecurityViewModel : ToolTilesProxyViewModel, ISecurityViewModel
    {
        private readonly IViewResolver _viewResolver;
        private readonly IProduct _product;

        public override Type DefaultViewModel { get; } = typeof(SecurityTilesViewModel);

        public SecurityViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            INavigationService navigationService,
            IProduct product)
            : base(telemetryService, translator, viewResolver, navigationService, product)
        {
            _viewResolver = viewResolver;
            _product = product;
            if (product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                DefaultViewModel = typeof(SmartScanViewModel);
            }
        }

        /// <summary>
        /// The ToolsList style is checked first and overrides the tiles-page rule.
        /// </summary>
        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            if (_product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                direction = Direction.Out;
                animation = AnimationType.None;
                return;
            }

            // The view's type name is compared with the resolver's key for the tiles page. A null
            // view gives null, which falls through to the inward slide.
            var newViewType = newView?.GetType().Name;
            if (newViewType == _viewResolver.GetViewKey<SecurityTilesViewModel>())
            {
                direction = Direction.Out;
                animation = AnimationType.Left;
                return;
            }
            else
            {
                direction = Direction.In;
                animation = AnimationType.Left;
            }
        }
    }
}
