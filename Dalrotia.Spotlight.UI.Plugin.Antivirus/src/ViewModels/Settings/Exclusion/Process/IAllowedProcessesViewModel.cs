namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.Exclusion.Process
{
    /// <summary>
    /// The processes excluded from behaviour-based detection, as the real-time protection page
    /// shows them.
    /// </summary>
    public interface IAllowedProcessesViewModel
    {
    }
}
