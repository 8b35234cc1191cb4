/*
 * Describes one tile: the category it belongs to, a double used for relative ordering, separate
 * display and telemetry names, the command it runs, and its kind flags.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System.Windows.Input;

    using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;

    public interface ITile
    {
        ICategory Category { get; }

        double RelativeOrder { get; }

        string Name { get; }

        string TelemetryName { get; }

        ICommand Command { get; }

        TileKind Kind { get; }
    }
}
