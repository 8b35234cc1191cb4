/*
 * The two display modes for the game list: Tile or List.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    public enum GameListViewMode
    {
        Tile,
        List
    }
}
