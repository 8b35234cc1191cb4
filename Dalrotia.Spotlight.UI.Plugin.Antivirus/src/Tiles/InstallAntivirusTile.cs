/*
 * Tile in the Security category that offers antivirus installation, with a fixed name, telemetry
 * name and sort order; its action is the command passed in, which the tiles factory supplies.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles
{
    internal class InstallAntivirusTile : ITile
    {
        public InstallAntivirusTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Security;
        public double RelativeOrder => 90000;
        public string Name => "InstallAntivirus";
        public string TelemetryName => "InstallAntivirus";
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Tile;
    }
}
