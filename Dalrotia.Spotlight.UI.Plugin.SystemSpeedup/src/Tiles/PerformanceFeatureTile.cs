/*
 * Describes one feature tile for the main menu's performance category. The constructor stores the
 * caller's display name, telemetry name, sort position and command, while the category and tile
 * kind are fixed.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Tiles
{
    internal sealed class PerformanceFeatureTile : ITile
    {
        public PerformanceFeatureTile(string name, string telemetryName, int relativeOrder, ICommand command)
        {
            RelativeOrder = relativeOrder;
            Name = name;
            TelemetryName = telemetryName;
            Command = command;
        }

        public ICategory Category => KnownCategories.Performance;

        /// <summary>
        /// Stored as a double but only ever set from the constructor's int argument.
        /// </summary>
        public double RelativeOrder { get; }
        public string Name { get; }
        public string TelemetryName { get; }
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Feature;
    }
}
