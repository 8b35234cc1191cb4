/*
 * Registers the antivirus tile factory and command types with the Prism container, then, during
 * initialization, builds the antivirus tiles and adds them to the shared tile registry.
 * OnInitialized depends on RegisterTypes having run first.
 */
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands;
using Prism.Ioc;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus
{
    public sealed class AvModule : ModuleBase
    {
        /// <summary>
        /// Relative pack URI of the plugin's XAML resource dictionary, read by the base module.
        /// </summary>
        protected override Uri ResourcesPath => new ("/UI.Plugin.Antivirus;component/UiResources.xaml", UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The factory is a singleton, while the two command types get a new instance per
            // resolution.
            containerRegistry.RegisterSingleton<AntivirusTilesFactory>();
            containerRegistry.Register<IOpenExternalAvCommandBuilder, OpenExternalAvCommandBuilder>();
            containerRegistry.Register<IInstallAntivirusCommand, InstallAntivirusCommand>();
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            base.OnInitialized(containerProvider);

            var antivirusTilesFactory = containerProvider.Resolve<AntivirusTilesFactory>();
            var antivirusTiles = antivirusTilesFactory.CreateTiles();
            var tileRegistry = containerProvider.Resolve<ITilesRegistry>();

            tileRegistry.AddRange(antivirusTiles);
        }
    }
}
