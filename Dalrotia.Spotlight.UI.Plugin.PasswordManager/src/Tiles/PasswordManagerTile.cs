/*
 * A fixed description of the main password manager tile: Privacy category, relative order 30000,
 * and the telemetry name Passwords. Only the command that runs on activation is supplied from
 * outside.
 */
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    internal sealed class PasswordManagerTile : ITile
    {
        public PasswordManagerTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;

        public double RelativeOrder => 30000.0;

        public string Name => "PasswordManager";

        public string TelemetryName => "Passwords";

        public ICommand Command { get; }

        public TileKind Kind => TileKind.Main;
    }
}
