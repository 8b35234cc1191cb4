/*
 * Declares the startup scanner contract: a log delegate, an event raised for each startup entry
 * found, and a scan method that takes a session id, a cancellation token and a flag for cached
 * results. StartupScannerOnItemFoundEventArgs carries the fields that StartupScannerResolver turns
 * into a StartupEntriesIssueDetail.
 */
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup.Backend
{
    public interface IStartupScanner
    {
        /// <summary>
        /// Logging delegate
        /// </summary>
        Action<string, bool> Log { get; set; }

        /// <summary>
        /// StartupScannerResolver handles this event by storing each reported entry as a detected
        /// issue.
        /// </summary>
        event StartupScannerOnItemFoundEventHandler OnItemFound;

        /// <summary>
        /// Scans for startup entries
        /// </summary>
        /// <param name="sessionId">Scan session identifier</param>
        /// <param name="cached">Use cached results when available</param>
        bool ScanStartupList(int sessionId, CancellationToken cancellationToken, bool cached = false);
    }

    public delegate void StartupScannerOnItemFoundEventHandler(object sender, StartupScannerOnItemFoundEventArgs args);

    public class StartupScannerOnItemFoundEventArgs : EventArgs
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// StartupScannerResolver copies CurrentState and NewState into the issue detail's current
        /// and new start modes.
        /// </summary>
        public StartupEntryStartMode CurrentState { get; set; }
        public StartupEntryStartMode NewState { get; set; }
        public StartupEntryStartKind Kind { get; set; }
    }
}
