using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response
{
    /// <summary>
    /// Serializable so it can cross process or storage boundaries; renumbering breaks already
    /// stored or sent values.
    /// </summary>
    [Serializable]
    public enum ScanRunStatus
    {
        /// <summary>
        /// Scan wasn't started yet
        /// </summary>
        NotStarted = 0,

        /// <summary>
        /// Scan is just running
        /// </summary>
        Running = 1,

        /// <summary>
        /// Scan was stopped
        /// </summary>
        Stopped = 2,

        /// <summary>
        /// Scan is just finished
        /// </summary>
        Finished = 3,

        /// <summary>
        /// Scan has an error
        /// </summary>
        Error = 4,
        NotRunning,
        Canceled,
        Failed
    }
}
