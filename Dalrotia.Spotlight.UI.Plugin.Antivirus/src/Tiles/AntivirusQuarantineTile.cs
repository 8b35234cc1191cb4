/*
 * Describes a button tile in the Security category with a fixed name and telemetry label; the
 * caller only supplies the command it runs. Its relative order of 30000 is the highest of the
 * three antivirus tiles.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles
{
    internal sealed class AntivirusQuarantineTile : ITile
    {
        public AntivirusQuarantineTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Security;

        public double RelativeOrder => 30000.0;

        public string Name => "AntivirusQuarantine";

        public string TelemetryName => "Quarantine";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Button;
    }
}
