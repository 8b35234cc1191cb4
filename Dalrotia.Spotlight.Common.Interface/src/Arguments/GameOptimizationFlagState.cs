/*
 * Flag state where on is 0, so an unset value means on.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameOptimizationFlagState: int
    {
        on = 0,
        off = 1
    }
}
