/*
 * Contract for adding tiles one at a time or as a sequence, and for removing a tile.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    using System.Collections.Generic;

    public interface ITilesRegistry
    {
        void Add(ITile tile);

        void AddRange(IEnumerable<ITile> tiles);

        void Remove(ITile tile);
    }
}
