namespace Dalrotia.Spotlight.UI.ViewModels.Scheduler
{
    /// <summary>
    /// How often a scheduled scan runs. The name of each member is part of its text key
    /// (SchedulerTiming{Mode}).
    /// </summary>
    public enum SchedulingMode
    {
        OnDemand,
        Daily,
        Weekly,
        Monthly,
        InstantScan
    }
}
