/*
 * What asked to show a screen; unknown is the zero default.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ShowScreenSource: int
    {
        unknown = 0,
        tile = 1,
        ipm = 2
    }
}
