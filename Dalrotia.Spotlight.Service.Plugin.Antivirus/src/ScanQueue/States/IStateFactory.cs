/*
 * Creates scan states for each transition: queued to running, then finished, canceled or failed.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal interface IStateFactory
    {
        IQueuedScan Queued(AntivirusScanArgs args);
        /// <summary>
        /// Failed and canceled scans can be queued again through these overloads.
        /// </summary>
        IQueuedScan Queued(IFailedScan failedScan);
        IQueuedScan Queued(ICanceledScan canceledScan);

        IRunningScan Running(IQueuedScan queuedScan);

        IFinishedScan Finished(IRunningScan runningScan, ScanFinishedDto result);

        ICanceledScan Canceled(IRunningScan runningScan, ScanFinishedDto result);
        /// <summary>
        /// Canceling a queued scan returns void, because a scan that never ran has no result to
        /// wrap.
        /// </summary>
        void Canceled(IQueuedScan queuedScan);

        IFailedScan Failed(IRunningScan runningScan);

        /// <summary>
        /// Binds the factory to the internal queue that receives state changes.
        /// </summary>
        void AttachToQueue(IInternalScanQueue scanQueue);
    }
}
