namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    /// <summary>
    /// The progress page of one scan; the scan list does not take it as a page to go back to.
    /// </summary>
    public interface IScannerProgressViewModel
    {
    }
}
