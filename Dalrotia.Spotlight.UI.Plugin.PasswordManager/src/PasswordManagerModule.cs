/*
 * Plugs the password manager and identity assistant features into the host shell. RegisterTypes
 * makes the container registrations first. On initialization the base class runs, then the tile
 * factory's tiles are added to the shared tiles registry. Last, if the identity assistant logic
 * reports itself available, a secondary main menu category is added whose default page is the
 * identity assistant proxy.
 */
using Dalrotia.Spotlight.Core.Ui.Commands.AppCommands;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.IdentityAssistant;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PasswordManager.ViewModels;
using Prism.Ioc;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager
{
    internal sealed partial class PasswordManagerModule : ModuleBase
    {
        protected override System.Uri ResourcesPath => new System.Uri("/UI.Plugin.PasswordManager;component/UiResources.xaml", System.UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One factory instance is shared; the commands below use plain Register, so each
            // resolve builds a new command.
            containerRegistry.RegisterSingleton<TilesFactory>();
			containerRegistry.Register<IOpenDashboardCommand, OpenDashboardCommand>();
            containerRegistry.Register<IOpenIdentityAssistantCommand, OpenIdentityAssistantCommand>();
            containerRegistry.Register<IAppCommand, OpenIdentityAssistantUpsellCommand>();
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            base.OnInitialized(containerProvider);

            RegisterTiles(containerProvider);
            RegisterMainMenuEntry(containerProvider);
        }

        private static void RegisterTiles(IContainerProvider containerProvider)
        {
            var tilesFactory = containerProvider.Resolve<TilesFactory>();
            var tilesRegistry = containerProvider.Resolve<ITilesRegistry>();

            // All tiles the factory creates go into the registry in a single AddRange call.
            tilesRegistry.AddRange(tilesFactory.CreateTiles());
        }

        /// <summary>
        /// The identity assistant has an entry of its own in the main menu, after the mobile one,
        /// shown when the identity assistant is available; it opens the identity assistant page.
        /// </summary>
        private static void RegisterMainMenuEntry(IContainerProvider containerProvider)
        {
            if (!containerProvider.Resolve<IIdentityAssistantLogic>().IsAvailable())
            {
                return;
            }

            var identityAssistantCategory = containerProvider.Resolve<ICategoryBuilder>()
                .WithName("IdentityAssistant")
                .WithRelativeOrder(2000)
                .Secondary()
                .Build();

            containerProvider.Resolve<IMainMenuCategoriesRegistry>().Add(identityAssistantCategory);
            // The page is resolved from the container only when the category asks for its default
            // page, not while the menu entry is being registered.
            containerProvider.Resolve<ICategoryDefaultPageRegistry>().Register(
                identityAssistantCategory, () => containerProvider.Resolve<IdentityAssistantProxyViewModel>());
        }
    }
}
