namespace Dalrotia.Spotlight.Common.Utils.Browser
{
    /// <summary>
    /// The Internet Explorer on this machine.
    /// </summary>
    public interface IInternetExplorerInfo
    {
        /// <summary>
        /// Null when no version is registered.
        /// </summary>
        int? GetMajorVersion();

        /// <summary>
        /// Whether web pages can be shown inside the UI: its browser control runs in the
        /// Internet Explorer 11 mode.
        /// </summary>
        bool IsEmbeddingEnabled { get; }
    }
}
