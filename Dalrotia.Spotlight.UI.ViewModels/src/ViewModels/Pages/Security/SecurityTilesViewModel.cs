/*
 * Tiles page for the Security category. It feeds TilesViewModelBase with KnownCategories.Security
 * and is registered for navigation under SecurityViewModel.
 */
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security
{
    [ExportEx]
    [NavigationAttribute(typeof(SecurityViewModel))]
    public class SecurityTilesViewModel(ITilesSource tilesSource, IFactory<ITile, ITileViewModel> tileFactory)
        : TilesViewModelBase(tilesSource, KnownCategories.Security, tileFactory);
}
