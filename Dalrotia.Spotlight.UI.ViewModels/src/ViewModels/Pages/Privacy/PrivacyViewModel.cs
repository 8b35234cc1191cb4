/*
 * Container page for the Privacy category. It picks the page to show first from the product's main
 * menu style and chooses transition animations. With the ToolsList style, the first page is
 * SmartScanViewModel and transitions are not animated. Otherwise, returning to the tiles page
 * slides out, the password manager page appears without animation, and every other page slides in.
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
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using ITranslator = Dalrotia.Spotlight.Common.Interface.ITranslator;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy
{
    [ExportEx]
    [ExportEx(typeof(IPrivacyViewModel))]
    [NavigationAttribute(Category.Privacy)]
    public class PrivacyViewModel : ToolTilesProxyViewModel, IPrivacyViewModel
    {
        private readonly IProduct _product;

        public override Type DefaultViewModel { get; } = typeof(PrivacyTilesViewModel);

        public PrivacyViewModel(
             ITelemetryServiceClient telemetryService, 
             ITranslationManager translationManager, 
             IViewResolver viewResolver, 
             INavigationService navigationService,
             IProduct product) 
            : base(telemetryService, translationManager, viewResolver, navigationService, product)
        {
            _product = product;
            if (product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                DefaultViewModel = typeof(SmartScanViewModel);
            }
        }

        /// <summary>
        /// The rules are checked in order, and the ToolsList style takes precedence over all the
        /// others.
        /// </summary>
        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            if (_product.MainMenuStyle == MainMenuStyle.ToolsList)
            {
                direction = Direction.Out;
                animation = AnimationType.None;
                return;
            }

            // The key is resolved from the new view's type through the view resolver, so it is
            // compared as a view key rather than as a raw type name.
            var newViewKey = GetViewKey(newView.GetType());

            if (newViewKey == GetViewKey<PrivacyTilesViewModel>())
            {
                direction = Direction.Out;
                animation = AnimationType.Left;
                return;
            }

            // The password manager page keeps the inward direction but appears without animation.
            if (newViewKey == "PasswordManagerProxy")
            {
                direction = Direction.In;
                animation = AnimationType.None;
                return;
            }

            direction = Direction.In;
            animation = AnimationType.Left;
        }
    }
}
