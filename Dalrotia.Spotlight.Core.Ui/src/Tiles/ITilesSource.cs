/*
 * Observable source of tile change sets keyed by string. The tiles of one category can also be
 * read as a plain sequence or watched as that category's own change feed.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System;
    using System.Collections.Generic;

    using Dalrotia.Spotlight.Core.Ui.MainMenu.Categories;

    using DynamicData;

    public interface ITilesSource : IObservable<IChangeSet<ITile, string>>
    {
        IEnumerable<ITile> GetTiles(ICategory category);

        IObservable<IChangeSet<ITile, string>> GetCategoryFeed(ICategory category);
    }
}
