namespace Dalrotia.Spotlight.Common.Utils.Browser
{
    /// <summary>
    /// The Edge WebView2 runtime on this machine.
    /// </summary>
    public interface IWebView2Info
    {
        bool IsAvailable { get; }

        /// <summary>
        /// The installed runtime version, null when none is installed.
        /// </summary>
        string GetVersion();
    }
}
