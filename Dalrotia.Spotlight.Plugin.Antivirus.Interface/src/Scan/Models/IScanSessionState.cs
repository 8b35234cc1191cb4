using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;


namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// This interface represens a scan session. Depending on the state it might e.g. be an ongoing scan session
    /// or a queued or finished scan session.
    /// </summary>
    public interface IScanSessionState
    {
        /// <summary>
        /// Id of the scan
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Arguments of the scan (mainly required to retry the scan)
        /// </summary>
        AntivirusScanArgs Args { get; }

        /// <summary>
        /// Timestamp when the scan has been requested
        /// </summary>
        DateTime QueuedTimestamp { get; }

        /// <summary>
        /// Timestamp when the scan has been finished or aborted
        /// </summary>
        DateTime FinishedTimestamp { get; }
    }
}
