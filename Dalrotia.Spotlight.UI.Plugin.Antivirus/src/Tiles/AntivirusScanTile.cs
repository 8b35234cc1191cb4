/*
 * Describes a button tile in the Security category whose display name and command both come from
 * the caller, while its telemetry label stays fixed. Its relative order of 10000 is the lowest of
 * the antivirus tiles.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles
{
    internal sealed class AntivirusScanTile : ITile
    {
        public AntivirusScanTile(ICommand command, string name)
        {
            Command = command;
            Name = name;
        }

        public ICategory Category => KnownCategories.Security;

        public double RelativeOrder => 10000.0;

        public string Name { get; }

        public string TelemetryName => "VirusScan";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Button;
    }
}
