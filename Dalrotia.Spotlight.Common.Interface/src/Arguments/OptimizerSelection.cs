/*
 * Recommended is 0 and therefore the default; Custom is 1.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum OptimizerSelection : int
    {
        Recommended = 0,
        Custom = 1
    }
}
