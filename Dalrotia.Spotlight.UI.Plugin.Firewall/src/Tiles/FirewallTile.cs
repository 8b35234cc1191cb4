/*
 * Describes the Firewall inline-button tile in the Security category. Its command is built once in
 * the constructor by the open-firewall command factory, so it stays fixed for the tile's lifetime;
 * telemetry reuses the tile name.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles
{
    internal sealed class FirewallTile : ITile
    {
        public FirewallTile(IOpenFirewallCommandFactory commandFactory)
        {
            Kind = TileKind.InlineButton;
            Command = commandFactory.Create();
        }

        public ICategory Category => KnownCategories.Security;
        public double RelativeOrder => 60000;
        public string Name => "Firewall";
        public string TelemetryName => Name;
        public ICommand Command { get; }
        public TileKind Kind { get; }
    }
}
