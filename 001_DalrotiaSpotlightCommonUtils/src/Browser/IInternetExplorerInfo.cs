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
    }
}
