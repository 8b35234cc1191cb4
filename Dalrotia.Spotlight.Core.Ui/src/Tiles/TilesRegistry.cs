/*
 * Keeps tiles in a DynamicData SourceCache keyed by Name, so adding a tile whose name already
 * exists replaces the earlier tile. GetTiles returns a snapshot for one category, and
 * GetCategoryFeed returns a live change feed filtered the same way. In both, tiles are ordered by
 * RelativeOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;
using DynamicData;
using DynamicData.Binding;

namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    internal sealed class TilesRegistry : ITilesRegistry, ITilesSource
    {
        private readonly SourceCache<ITile, string> _tiles = new SourceCache<ITile, string>(x => x.Name);

        public void Add(ITile tile)
        {
            _tiles.AddOrUpdate(tile);
        }

        public void AddRange(IEnumerable<ITile> tiles)
        {
            // Edit applies all additions as one batch, so subscribers receive a single change set
            // rather than one per tile.
            _tiles.Edit(updater =>
            {
                foreach (var tile in tiles)
                {
                    updater.AddOrUpdate(tile);
                }
            });
        }

        public void Remove(ITile tile)
        {
            // Removal is by Name, so any tile sharing that name is removed, not only this exact
            // instance.
            _tiles.Remove(tile.Name);
        }

        public IDisposable Subscribe(IObserver<IChangeSet<ITile, string>> observer)
        {
            return _tiles.Connect().Subscribe(observer);
        }

        public IEnumerable<ITile> GetTiles(ICategory category)
        {
            // With ICategory operands, == compares references, so only tiles holding the same
            // category instance match; ToList fixes the result at call time.
            return _tiles.Items.Where(x => x.Category == category).OrderBy(x => x.RelativeOrder).ToList();
        }

        public IObservable<IChangeSet<ITile, string>> GetCategoryFeed(ICategory category)
        {
            return _tiles.Connect()
                .Filter(x => x.Category == category)
                .Sort(SortExpressionComparer<ITile>.Ascending(t => t.RelativeOrder));
        }

        public void Dispose()
        {
            _tiles.Dispose();
        }
    }
}
