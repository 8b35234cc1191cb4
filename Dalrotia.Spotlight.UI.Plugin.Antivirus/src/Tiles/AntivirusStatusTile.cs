/*
 * Describes a button tile in the Security category; the caller supplies its display name and
 * command, and its telemetry label is fixed. Its relative order of 20000 falls between the scan
 * tile (10000) and the quarantine tile (30000).
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles
{
    internal sealed class AntivirusStatusTile : ITile
    {
        public AntivirusStatusTile(ICommand command, string name)
        {
            Command = command;
            Name = name;
        }

        public ICategory Category => KnownCategories.Security;

        public double RelativeOrder => 20000.0;

        public string Name { get; }

        public string TelemetryName => "AntivirusStatus";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Button;
    }
}
