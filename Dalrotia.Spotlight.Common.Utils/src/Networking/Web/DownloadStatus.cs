namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    /// <summary>
    /// Signals the status of a download operation.
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// Success is the zero value, so an uninitialized DownloadStatus reads as Success.
        /// </summary>
        Success,
        Cancelled,
        Error
    }
}
