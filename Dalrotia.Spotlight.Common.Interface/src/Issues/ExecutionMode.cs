/*
 * Two real values; Automatic and Sync alias Sequential (0), Interactive and Async alias Parallel
 * (1).
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public enum ExecutionMode : int
    {
        Sequential = 0,
        Parallel = 1,

        Automatic = Sequential,
        Sync = Sequential,
        Interactive = Parallel,
        Async = Parallel
    }
}
