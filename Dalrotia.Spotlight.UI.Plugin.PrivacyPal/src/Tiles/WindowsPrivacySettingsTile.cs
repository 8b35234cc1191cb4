/*
 * Describes the standalone Privacy-category tile for Windows privacy settings. Its command, chosen
 * by the tiles factory, either navigates in-app or launches the external app. Its order value of
 * 60000 is the highest of the three privacy tiles.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    internal class WindowsPrivacySettingsTile : ITile
    {
        public WindowsPrivacySettingsTile(ICommand command)
        {
            Command = command;
        }

        public ICategory Category => KnownCategories.Privacy;
        public double RelativeOrder => 60000;
        public string Name => "WindowsPrivacySettings";
        public string TelemetryName => Name;
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Standalone;
    }
}
