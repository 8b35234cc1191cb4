using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles;
using Prism.Ioc;
using Prism.Modularity;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall
{
    /// <summary>
    /// Registers the firewall tile and its commands, then adds the tile to the security category.
    /// The tile opens the integrated firewall pages, or the Windows firewall without them.
    /// </summary>
    internal sealed class FirewallModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IOpenWindowsFirewallCommand, OpenWindowsFirewallCommand>();
            containerRegistry.Register<IOpenFirewallCommandFactory, OpenFirewallCommandFactory>();
            containerRegistry.Register<FirewallTile>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<ITilesRegistry>().Add(containerProvider.Resolve<FirewallTile>());
        }
    }
}
