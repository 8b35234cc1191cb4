/*
 * Describes the VPN tile in the Privacy category of the main menu as a standard tile with fixed
 * name, telemetry name and ordering.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles
{
    internal sealed class VpnTile : ITile
    {
        /// <summary>
        /// The command is chosen by whoever builds the tile; this class only exposes it.
        /// </summary>
        public VpnTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;

        public double RelativeOrder => 20_000;

        public string Name => "Vpn";

        public string TelemetryName => "Vpn";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Standard;
    }
}
