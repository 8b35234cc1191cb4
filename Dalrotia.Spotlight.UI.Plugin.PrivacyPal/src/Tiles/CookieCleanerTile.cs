/*
 * Describes a standalone tile in the Privacy category that runs whatever command it was given. Its
 * fixed order value of 50000 ranks it against the other privacy tiles.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    internal sealed class CookieCleanerTile : ITile
    {
        public CookieCleanerTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;

        public double RelativeOrder => 50000;

        public string Name => "CookieCleaner";

        public string TelemetryName => Name;

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Standalone;
    }
}
