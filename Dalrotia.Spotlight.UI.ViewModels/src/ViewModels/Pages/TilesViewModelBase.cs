/*
 * Base for pages that show a list of tile view models; the list is rebuilt through InitializeTiles
 * each time the view is shown, before base show handling runs.
 */
namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages
{
    using System.Collections.Generic;
    using Spotlight.Core.Foundation;
    using Spotlight.Core.Ui.MainMenu.Categories;
    using Spotlight.Core.Ui.Tiles;
    using Spotlight.UI.Common.ViewModels;

    public abstract partial class TilesViewModelBase : ViewModel
    {
        private readonly ITilesSource _tilesSource;
        private readonly ICategory _category;
        private readonly IFactory<ITile, ITileViewModel> _tileFactory;
        /// <summary>
        /// Null until the first show; the whole list is replaced rather than changed in place.
        /// </summary>
        private List<ITileViewModel> _tiles;

        protected TilesViewModelBase(ITilesSource tilesSource, ICategory category,
            IFactory<ITile, ITileViewModel> tileFactory)
        {
            _tilesSource = tilesSource;
            _category = category;
            _tileFactory = tileFactory;
        }

        public List<ITileViewModel> Tiles
        {
            get
            {
                return _tiles;
            }

            // Private so only this class replaces the list; SetProperty raises change notification
            // when a different list is assigned.
            private set
            {
                SetProperty(ref _tiles, value);
            }
        }

        public override void OnShowView(object previousViewModel)
        {
            InitializeTiles();
            base.OnShowView(previousViewModel);
        }
    }
}
