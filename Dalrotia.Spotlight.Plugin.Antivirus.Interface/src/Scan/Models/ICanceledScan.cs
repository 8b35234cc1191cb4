using System.Linq;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// Canceled scan
    /// </summary>
    public interface ICanceledScan : IScanSessionState
    {
        /// <summary>
        /// Scan result information
        /// </summary>
        ScanFinishedDto Result { get; }

        /// <summary>
        /// Retry the complete scan from the very beginning
        /// </summary>
        void Retry();
    }
}
