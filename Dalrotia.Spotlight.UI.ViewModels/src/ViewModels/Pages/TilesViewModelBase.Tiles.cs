namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Linq;

    public abstract partial class TilesViewModelBase
    {
        /// <summary>
        /// A tile view model for each tile the source holds for this page's category, in the
        /// source's order.
        /// </summary>
        private void InitializeTiles()
        {
            Tiles = _tilesSource.GetTiles(_category).Select(tile => _tileFactory.Create(tile)).ToList();
        }
    }
}
