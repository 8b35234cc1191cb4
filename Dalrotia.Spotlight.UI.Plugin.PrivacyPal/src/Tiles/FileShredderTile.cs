/*
 * Describes a standalone Privacy-category tile for the file shredder, carrying the command chosen
 * for it. Its order value of 40000 is the lowest of the three privacy tiles.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    internal sealed class FileShredderTile : ITile
    {
        public FileShredderTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;

        public double RelativeOrder => 40000;

        public string Name => "FileShredder";

        public string TelemetryName => Name;

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Standalone;
    }
}
