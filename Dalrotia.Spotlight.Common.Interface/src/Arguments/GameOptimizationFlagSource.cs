/*
 * Origins of an optimization flag change: tile 0, settings 1, systray 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameOptimizationFlagSource: int
    {
        tile = 0,
        settings = 1,
        systray = 2
    }
}
