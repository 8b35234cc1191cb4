/*
 * Setting keys for the speedup plugin; each equals its identifier through nameof, and three share
 * names with the string defaults in SpeedupDefaults.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration.Plugin
{
    public static class SpeedupKeys
    {
        public const string GuardOptimizedEntries = nameof(GuardOptimizedEntries);

        public const string ScheduledStartup = nameof(ScheduledStartup);

        public const string Optimized = nameof(Optimized);

        public const string TaskSchedulerDelayTimeInMin = nameof(TaskSchedulerDelayTimeInMin);

        public const string ServiceAutoStarted = nameof(ServiceAutoStarted);
    }
}
