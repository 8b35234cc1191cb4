/*
 * Provides two scan queues, one for smart scans and one for on-demand scans.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    internal interface IScanQueueFactory
    {
        IScanQueue SmartScanQueue { get; }
        IScanQueue OnDemandScanQueue { get; }
    }
}
