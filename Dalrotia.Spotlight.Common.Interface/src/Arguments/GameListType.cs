/*
 * Three game list kinds; gameslist is 0 and so the default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameListType: int
    {
        gameslist = 0,
        whitelist = 1,
        exclusionlist = 2
    }
}
