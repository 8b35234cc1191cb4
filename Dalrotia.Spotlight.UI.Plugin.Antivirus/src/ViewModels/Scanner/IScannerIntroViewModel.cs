namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    /// <summary>
    /// The start page of the scanner.
    /// </summary>
    public interface IScannerIntroViewModel
    {
    }
}
