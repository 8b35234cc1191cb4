/*
 * Tiles page for the Performance category. It passes the tile source and factory to
 * TilesViewModelBase with KnownCategories.Performance and is registered for navigation under
 * PerformanceViewModel.
 */
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using Dalrotia.Spotlight.Core.Ui.Tiles;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance
{
    [ExportEx]
    [NavigationAttribute(typeof(PerformanceViewModel))]
    public class PerformanceTilesViewModel(ITilesSource tilesSource, IFactory<ITile, ITileViewModel> tileFactory)
        : TilesViewModelBase(tilesSource, KnownCategories.Performance, tileFactory);
}
