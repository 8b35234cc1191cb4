/*
 * Describes the Ncp plugin tile shown under the Security category. Selecting it runs a navigation
 * command, created once per tile, that opens NcpViewModel.
 */
using System.Windows.Input;
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Tiles
{
    internal sealed class NcpTile : ITile
    {
        public NcpTile(INavigationCommandFactory commandFactory)
        {
            Command = commandFactory.Create<NcpViewModel>();
        }

        public ICategory Category => KnownCategories.Security;
        public double RelativeOrder => 70000 ;
        public string Name => "Ncp";
        public string TelemetryName => "Ncp";
        public ICommand Command { get; }
        public TileKind Kind => TileKind.Plugin;
    }
}
