namespace Dalrotia.Spotlight.Common.Utils.Browser.BrowserData
{
    /// <summary>
    /// Whether a browser is open now.
    /// </summary>
    public interface IRunningBrowsers
    {
        bool IsAnyBrowserRunning();
    }
}
