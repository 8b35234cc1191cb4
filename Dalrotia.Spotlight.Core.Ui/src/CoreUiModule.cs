/*
 * Registers the core UI services of this module with the Prism container and names the XAML
 * resource dictionary the module contributes. Plain Register entries give a new instance on each
 * resolve, and RegisterSingleton entries share one instance. RegisterManySingleton entries back
 * several interfaces with one shared object, so for example ITilesSource and ITilesRegistry both
 * reach the same TilesRegistry. The title bar model and title bar view model are singletons, so
 * every button view model built against them reads one shared actions stream.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Commands.CloseWindowCommand;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Core.Ui.Shell;
using Dalrotia.Spotlight.Core.Ui.TitleBar;
using Dalrotia.Spotlight.Core.Ui.TitleBar.BackButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.BrandProduct;
using Dalrotia.Spotlight.Core.Ui.TitleBar.CloseButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.Logo;
using Dalrotia.Spotlight.Core.Ui.TitleBar.MinimizeButton;
using Dalrotia.Spotlight.Core.Ui.TitleBar.RestoreMaximizeButton;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Prism.Ioc;
using Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime;
using System.Reactive.Concurrency;
using Dalrotia.Spotlight.Core.Ui.Concurrency;
using Dalrotia.Spotlight.Core.Foundation;

namespace Dalrotia.Spotlight.Core.Ui
{
    /// <summary>
    /// Prism module for the core UI; here it only registers types and supplies its resource path.
    /// </summary>
    internal sealed class CoreUiModule : ModuleBase
    {
        /// <summary>
        /// Relative pack URI naming UiResources.xaml inside the Spotlight.Core.Ui assembly, handed
        /// to ModuleBase through this override.
        /// </summary>
        protected override Uri ResourcesPath => new Uri("/Spotlight.Core.Ui;component/UiResources.xaml", UriKind.Relative);

        /// <summary>
        /// Prism calls this with the container registry while loading the module, before any of
        /// these types are resolved.
        /// </summary>
        public override void RegisterTypes(IContainerRegistry container)
        {
            // Each call returns the registry, so the registrations chain. The IFactory entries are
            // open generic singletons, so each closed form such as IFactory<A,B> gets its own
            // shared Factory<A,B>. IScheduler is registered under the name UiScheduler, so only a
            // request for that name yields the UiScheduler instance.
            container
                .Register<ICategoryBuilder, CategoryBuilder>()
                .Register<ITileViewModel, TileViewModel>()
                .Register<ITilesViewModel, TilesViewModel>()
                .RegisterSingleton(typeof(IFactory<>), typeof(Factory<>))
                .RegisterSingleton(typeof(IFactory<,>), typeof(Factory<,>))
                .RegisterSingleton(typeof(IFactory<,,>), typeof(Factory<,,>))
                .RegisterSingleton(typeof(IFactory<,,,>), typeof(Factory<,,,>))
                .Register<IOverlayViewModel, OverlayViewModel>()
                .Register<IMainMenuViewModel, MainMenuViewModel>()
                .Register<ICategoryViewModel, CategoryViewModel>()
                .Register<ISecondaryCategoryViewModel, SecondaryCategoryViewModel>()
                .Register<IGetPrimeViewModel, GetPrimeViewModel>()
                .Register<IGetPrimeModel, GetPrimeModel>()
                .Register<IBadgeViewModel, BadgeViewModel>()
                .Register<ICloseWindowCommand, CloseWindowCommand>()
                .RegisterSingleton<ITitleBarModel, TitleBarModel>()
                .RegisterSingleton<ITitleBarViewModel, TitleBarViewModel>()
                .Register<IBackButtonViewModel, BackButtonViewModel>()
                .Register<IBrandProductViewModel, BrandProductViewModel>()
                .Register<ICloseButtonViewModel, CloseButtonViewModel>()
                .Register<ILogoViewModel, LogoViewModel>()
                .Register<IMinimizeButtonViewModel,MinimizeButtonViewModel>()
                .Register<IRestoreMaximizeButtonViewModel, RestoreMaximizeButtonViewModel>()
                .RegisterSingleton<IAppResources, AppResources>()
                .RegisterSingleton<IImagePathProvider, ImagePathProvider>()
                .RegisterSingleton<IUiResourceRegistry, UiResourceRegistry>()
                .RegisterSingleton<INavigationCommandFactory, NavigationCommandFactory>()
                .RegisterSingleton<IBadgeFactory, BadgeFactory>()
                .RegisterSingleton<IScheduler, UiScheduler>("UiScheduler")
                .RegisterManySingleton<ITilesSource, ITilesRegistry, TilesRegistry>()
                .RegisterManySingleton<IMainMenuModel, IMainMenuCategoriesRegistry, IMainMenuController, MainMenuModel>()
                .RegisterManySingleton<ICategoryViewModelFactory, ICategoryDefaultPageRegistry, CategoryViewModelFactory>()
                .RegisterManySingleton<IDialogService, IOverlayContentSource, DialogService>()
                .RegisterManySingleton<IMainMenuViewModel, IMenuSelectionController, IMenuStateController, MainMenuViewModel>();

            // Binds MainMenu.Api.IMainMenuViewModel, which is a different type from the
            // IMainMenuViewModel above despite the same simple name, to MainMenuViewModel as a
            // transient registration. Each resolve of it builds a new instance.
            container.Register<MainMenu.Api.IMainMenuViewModel, MainMenuViewModel>();
        }
    }
}
