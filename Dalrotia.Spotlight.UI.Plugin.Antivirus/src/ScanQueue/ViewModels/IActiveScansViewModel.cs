namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.ViewModels
{
    /// <summary>
    /// The list of queued, running and finished scans; pages reached from it take it as their
    /// previous page to go back to.
    /// </summary>
    public interface IActiveScansViewModel
    {
    }
}
