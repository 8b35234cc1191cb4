/*
 * Prism module for the speedup plugin. It registers the command factory and the tile factory as
 * singletons. Once initialized, it resolves the tile factory and adds the tiles it creates to the
 * shared tile registry.
 */
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles;
using Prism.Ioc;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup
{
    internal sealed class SystemSpeedupModule : ModuleBase
    {
        /// <summary>
        /// Relative pack URI of the plugin's resource dictionary, supplied to the base module.
        /// </summary>
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.SystemSpeedup;component/UiResources.xaml", UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ISpeedupCommandFactory, SpeedupCommandFactory>();
            containerRegistry.RegisterSingleton<TilesFactory>();
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            // Base initialization completes before any tiles are registered.
            base.OnInitialized(containerProvider);

            var tileRegistry = containerProvider.Resolve<ITilesRegistry>();
            var tileFactory = containerProvider.Resolve<TilesFactory>();
            // Resolving TilesFactory here works only because RegisterTypes registered it first.
            tileRegistry.AddRange(tileFactory.Create());
        }
    }
}
