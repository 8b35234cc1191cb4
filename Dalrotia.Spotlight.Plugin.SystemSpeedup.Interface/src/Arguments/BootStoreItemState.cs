/*
 * Lists the states a boot store item can hold. IsSafe checks OriginalState and OptimizedState
 * against Enabled and Delayed.
 */
namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments
{
    public enum BootStoreItemState
    {
        Enabled = 0,
        Disabled = 1,
        Delayed = 2,
        Manual = 3,
        Removed = 4,
        NoneOrDefault = 5,
        DoOptimize = 6,
        DelayLoad = 7,
        Deleted = 8,
        Unknown = 9,
        Predefined = 10,
        PassiveNext = 11,
        ResetOptimization = 12
    }
}
