namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// A scan in the queue
    /// </summary>
    public interface IQueuedScan : IScanSessionState
    {
        /// <summary>
        /// Explicitly starts a queued scan right away - interrupt other scans if necessary
        /// </summary>
        void Start();

        /// <summary>
        /// Run this scan if nothing else is running
        /// </summary>
        void RunNext();

        /// <summary>
        /// Cancel the queued scan
        /// </summary>
        void Cancel();
    }
}
