/*
 * Holds a completed scan's id, arguments, timestamps and result, copied once from a queue item. It
 * offers no actions and so takes no service client.
 */
using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models.States
{
    class FinishedScan : IFinishedScan
    {
        public FinishedScan(QueueItem item)
        {
            Id = item.SessionId;
            Args = item.Args;
            QueuedTimestamp = item.QueuedTimestamp;
            FinishedTimestamp = item.FinishedTimeStamp;
            Result = item.FinishedScanResult;
        }

        public string Id { get; set; }
        public AntivirusScanArgs Args { get; set; }
        public DateTime QueuedTimestamp { get; set; }
        public DateTime FinishedTimestamp { get; }
        public ScanFinishedDto Result { get; set; }
    }
}
