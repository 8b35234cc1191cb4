/*
 * Whether a flag covers the overall_feature (0) or a specific_game (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum GameOptimizationFlagType: int
    {
        overall_feature = 0,
        specific_game = 1
    }
}
