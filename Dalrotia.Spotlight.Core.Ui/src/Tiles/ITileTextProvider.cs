/*
 * Contract that supplies the title text and the description text for a given tile.
 */
namespace Dalrotia.Spotlight.Core.Ui.Tiles
{
    public interface ITileTextProvider
    {
        string GetTitle(ITile tile);

        string GetDescription(ITile tile);
    }
}
