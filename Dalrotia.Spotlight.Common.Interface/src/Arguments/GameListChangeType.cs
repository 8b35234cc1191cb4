/*
 * Marks a game list change as manual (0, the default) or automatic (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameListChangeType: int
    {
        manual = 0,
        automatic = 1
    }
}
