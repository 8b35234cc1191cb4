namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details
{
    /// <summary>
    /// The result page the details page was opened from, and where its back button returns.
    /// </summary>
    public enum DetailsSource
    {
        Overview,
        Categories
    }
}
