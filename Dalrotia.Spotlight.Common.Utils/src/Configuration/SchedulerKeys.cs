/*
 * Defines scheduler setting keys, each produced by nameof so the string always matches its
 * identifier; they cover import and migration flags, start delays for several jobs, and
 * system-idle thresholds and intervals.
 */
namespace Dalrotia.Spotlight.Common.Utils.Configuration
{
    public static class SchedulerKeys
    {
        public const string OldTasksImported = nameof(OldTasksImported);

        public const string PredefinedJobsUpdated = nameof(PredefinedJobsUpdated);

        public const string StartDelay = nameof(StartDelay);

        public const string AvUpdateFirstRunDelay = nameof(AvUpdateFirstRunDelay);

        public const string AvScheduledQuickScanDelay = nameof(AvScheduledQuickScanDelay);

        public const string AvScheduledProcessScanDelay = nameof(AvScheduledProcessScanDelay);

        public const string MigrationPerformed = nameof(MigrationPerformed);

        public const string MaximumIdleCpuLoad = nameof(MaximumIdleCpuLoad);

        public const string MinimumDiskIdleTime = nameof(MinimumDiskIdleTime);

        public const string SystemIdleCheckInterval = nameof(SystemIdleCheckInterval);

        public const string MaximumIdleWaitTime = nameof(MaximumIdleWaitTime);
    }
}
