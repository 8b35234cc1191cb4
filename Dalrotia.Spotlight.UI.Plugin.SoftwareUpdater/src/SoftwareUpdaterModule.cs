/*
 * Prism module for the software updater plugin. It registers the open command and a singleton
 * tiles factory, then adds that factory's tiles to the tiles registry once the module is
 * initialized.
 */
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles;
using Prism.Ioc;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater
{
    public sealed class SoftwareUpdaterModule : ModuleBase
    {
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.SoftwareUpdater;component/UiResources.xaml", UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IOpenIntegratedSwuCommand, OpenIntegratedSwuCommand>();
            containerRegistry.RegisterSingleton<TilesFactory>();
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            base.OnInitialized(containerProvider);

            var tilesFactory = containerProvider.Resolve<TilesFactory>();
            var tilesRegistry = containerProvider.Resolve<ITilesRegistry>();

            // Tiles are added after the base initialization, using the single TilesFactory
            // instance registered above.
            tilesRegistry.AddRange(tilesFactory.CreateTiles());
        }
    }
}
