namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    /// <summary>
    /// The list of scheduled scans; pages reached from it go back to it.
    /// </summary>
    public interface ISchedulerListViewModel
    {
    }
}
