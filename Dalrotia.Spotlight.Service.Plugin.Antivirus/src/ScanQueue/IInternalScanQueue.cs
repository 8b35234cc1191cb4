/*
 * Adds internal mutation to IScanQueue. Scans are added, replaced by their next state, removed, or
 * run next.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    internal interface IInternalScanQueue : IScanQueue, IDisposable
    {
        void Add(IQueuedScan queuedScan);
        /// <summary>
        /// Replace swaps one scan state for another, such as a queued scan for its running
        /// successor.
        /// </summary>
        void Replace(IScanSessionState toBeReplaced, IScanSessionState with);
        void Remove(IScanSessionState scan);
        void RunNext(IQueuedScan queuedScan);
    }
}
