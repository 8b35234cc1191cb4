/*
 * Tile in the Security category for the software updater, with a fixed name and order;
 * TilesFactory supplies its command from the open command factory.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles
{
    internal sealed class SoftwareUpdaterTile : ITile
    {
        public SoftwareUpdaterTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Security;
        public double RelativeOrder => 50_000;
        public string Name => "SoftwareUpdater";
        public string TelemetryName => "SoftwareUpdater";
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Default;
    }
}
