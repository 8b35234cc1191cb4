/*
 * Calls the injected factory twice when constructed, keeping one queue for smart scans and another
 * for on-demand scans for the object's lifetime.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    [ExportEx(typeof(IScanQueueFactory))]
    internal class ScanQueueFactory : IScanQueueFactory
    {
        public ScanQueueFactory(IFactory<IScanQueue> scanQueueFactory)
        {
            SmartScanQueue = scanQueueFactory.Create();
            OnDemandScanQueue = scanQueueFactory.Create();
        }

        public IScanQueue SmartScanQueue { get; }
        public IScanQueue OnDemandScanQueue { get; }
    }
}
