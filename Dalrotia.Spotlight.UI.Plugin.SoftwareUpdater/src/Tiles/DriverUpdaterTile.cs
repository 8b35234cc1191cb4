/*
 * Tile in the Performance category for the driver updater; it runs whatever command it is given,
 * which TilesFactory sets to navigate to the driver updater view.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles
{
    internal sealed class DriverUpdaterTile : ITile
    {
        public DriverUpdaterTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Performance;
        public double RelativeOrder => 40_000;
        public string Name => "DriverUpdater";
        public string TelemetryName => "DriverUpdater";
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Default;
    }
}
