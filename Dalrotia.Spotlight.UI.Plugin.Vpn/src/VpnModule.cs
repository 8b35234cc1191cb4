/*
 * Sets up the VPN plugin module. It registers the tile factory as one shared instance and the
 * external VPN command so that each resolve gets a new instance. After initialization it adds a
 * VPN tile to the tiles registry, but only when the VPN app reports as installed; otherwise the
 * module adds no tile.
 */
using System;
using Prism.Ioc;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.Common.Utils.Vpn;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn
{
	internal sealed class VpnModule : ModuleBase
	{
		protected override Uri ResourcesPath => new Uri(@"/UI.Plugin.Vpn;component/UiResources.xaml", UriKind.Relative);

		public override void RegisterTypes(IContainerRegistry containerRegistry)
		{
			base.RegisterTypes(containerRegistry);

			containerRegistry.RegisterSingleton<VpnTileFactory>();
			containerRegistry.Register<IExternalVpnCommand, ExternalVpnCommand>();
		}

		public override void OnInitialized(IContainerProvider containerProvider)
		{
			base.OnInitialized(containerProvider);

			var vpnApp = containerProvider.Resolve<IVpnApp>();
			if (!vpnApp.IsInstalled())
				return;

			var vpnTileFactory = containerProvider.Resolve<VpnTileFactory>();
			var tilesRegistry = containerProvider.Resolve<ITilesRegistry>();

			tilesRegistry.Add(vpnTileFactory.CreateTile());
		}
	}
}
