using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;
using System.Collections.Generic;
using System.Reactive;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    /// <summary>
    /// The scan queue
    /// </summary>
    public interface IScanQueue : IDisposable
    {
        /// <summary>
        /// All available scan session of the current queue as a snapshot
        /// </summary>
        IReadOnlyCollection<IScanSessionState> ScanSessionsSnapshot { get; }
        
        /// <summary>
        /// Queue a new scan
        /// </summary>
        /// <param name="scanArgs">Scan args</param>
        /// <returns>The ID of the created scan</returns>
        string QueueScan(AntivirusScanArgs scanArgs);

        /// <summary>
        /// Gets a scan by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        IScanSessionState GetScanSessionById(string id);

        /// <summary>
        /// Queue changed event
        /// </summary>
        IObservable<Unit> Changed { get; }
    }
}
