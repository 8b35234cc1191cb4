/*
 * Registers the plugin's tiles factory and command as transient, and the app wrapper as a
 * singleton. Once registration is complete, it builds the tiles and adds them to the shared tiles
 * registry.
 */
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles;
using Prism.Ioc;
using Prism.Modularity;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal
{
    internal class PrivacyPalModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<PrivacyPalTilesFactory>();
            containerRegistry.Register<IPrivacyPalCommand, PrivacyPalCommand>();
            containerRegistry.RegisterSingleton<IPrivacyPalApp, PrivacyPalApp>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            var registry = containerProvider.Resolve<ITilesRegistry>();
            var privacyPalTilesFactory = containerProvider.Resolve<PrivacyPalTilesFactory>();

            // Prism calls this after RegisterTypes, so the factory and its dependencies can be
            // resolved here.
            registry.AddRange(privacyPalTilesFactory.CreateTiles());
        }
    }
}
