namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public enum ExecuteMode
    {
        /// <summary>
        /// Scheduled runs are timed; OnDemand runs are started explicitly.
        /// </summary>
        Scheduled,
        OnDemand,
        /// <summary>
        /// The antivirus executors run a scheduled scan silently, in the background.
        /// </summary>
        Silent = Scheduled
    }
}
