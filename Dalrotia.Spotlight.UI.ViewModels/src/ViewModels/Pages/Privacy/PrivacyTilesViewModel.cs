/*
 * Tiles page for the Privacy category. It feeds TilesViewModelBase with KnownCategories.Privacy
 * and is registered for navigation under PrivacyViewModel.
 */
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy
{
    [ExportEx]
    [NavigationAttribute(typeof(PrivacyViewModel))]
    public class PrivacyTilesViewModel(ITilesSource tilesSource, IFactory<ITile, ITileViewModel> tileFactory)
        : TilesViewModelBase(tilesSource, KnownCategories.Privacy, tileFactory);
}
