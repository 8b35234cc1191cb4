/*
 * Where a game list change came from: tile 0, settings 1, service 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameListChangeSource: int
    {
        tile = 0,
        settings = 1,
        service = 2
    }
}
