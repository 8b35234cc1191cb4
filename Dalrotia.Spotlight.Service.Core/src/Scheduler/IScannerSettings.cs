using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    /// <summary>
    /// The user's smart-scan settings, kept under the SMARTSCAN section by these names (the main
    /// window writes LastScanStartUtc when a scan starts).
    /// </summary>
    public interface IScannerSettings
    {
        /// <summary>
        /// When the user's last smart scan started, in UTC.
        /// </summary>
        DateTime? LastScanStartUtc { get; }
    }
}
