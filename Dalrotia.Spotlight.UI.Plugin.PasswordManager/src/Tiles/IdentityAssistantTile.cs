/*
 * Describes a static tile in the Privacy category that runs whatever command it is given. Its name
 * is also used as its telemetry name.
 */
namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    using System.Windows.Input;
    using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
    using Dalrotia.Spotlight.Core.Ui.Tiles;

    internal sealed class IdentityAssistantTile : ITile
    {
        public IdentityAssistantTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;

        /// <summary>
        /// Fixed at 7 × 10000, which is 70000.0.
        /// </summary>
        public double RelativeOrder => 7 * 10000.0;

        public string Name => "IdentityAssistant";

        public string TelemetryName => "IdentityAssistant";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Static;
    }
}
