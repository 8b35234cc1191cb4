/*
 * Three optimization targets with explicit values 0 to 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameBoosterGameOptimizationTargets: int
    {
        power_plan = 0,
        user_processes = 1,
        system_processes = 2
    }
}
