/*
 * Default values, kept as strings, for the same-named constants in SpeedupKeys.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class SpeedupDefaults
    {
        public const string GuardOptimizedEntries = "0";

        public const string ScheduledStartup = "1";

        public const string TaskSchedulerDelayTimeInMin = "5";
    }
}
