namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    /// <summary>
    /// The machine-wide settings of the scheduled smart scan, kept under the Scheduler section by
    /// these names.
    /// </summary>
    public interface IGlobalSchedulerSettings
    {
        bool? SchedulerEnabled { get; }

        bool? ScheduleTimeDetailsUpdated { get; }

        /// <summary>
        /// One-shot: the scan runs at the next service start and the value is removed.
        /// </summary>
        bool? ForceRunScheduledScan { get; }
    }
}
