/*
 * Prism module for the plugin. At registration time it adds GameBoosterTile to the container. Once
 * initialized, it resolves the tile and adds it to the shared tiles registry, but only when the
 * product's feature set reports "GameBooster" as available.
 */
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.Tiles;
using Prism.Ioc;
using Prism.Modularity;
using System.Diagnostics.CodeAnalysis;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster
{
    /// <summary>
    /// A prism  module that will initialize the plugin
    /// </summary>
    public sealed class GameBoosterModule : IModule
    {
        /// <inheritdoc />
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The tile must be registered here, or the Resolve in RegisterTiles could not build
            // it.
            containerRegistry.Register<GameBoosterTile>();
        }

        /// <inheritdoc />
        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Tiles are added only after every type is registered, because RegisterTiles resolves
            // the services it needs from the container.
            RegisterTiles(containerProvider);
        }

        [SuppressMessage("Major Bug", "S2259:Null pointers should not be dereferenced", Justification = "Dereferencing routed event's sender")]
        private static void RegisterTiles(IContainerProvider containerProvider)
        {
            // Feature wise tile
            if (!containerProvider.Resolve<IFeatureSet>().IsAvailable("GameBooster")) return;

            // When the feature is unavailable the method has already returned, so the tile is
            // neither built nor shown.
            var gameBoosterTile = containerProvider.Resolve<GameBoosterTile>();
            containerProvider.Resolve<ITilesRegistry>().Add(gameBoosterTile);
        }
    }
}
