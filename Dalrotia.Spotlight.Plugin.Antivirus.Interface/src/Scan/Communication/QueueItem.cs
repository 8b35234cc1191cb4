/*
 * One scan queue entry keyed by session id: its state as a string, queued and finished times, the
 * scan arguments, and the finished result.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication
{
    [Serializable]
    public class QueueItem
    {
        public string SessionId { get; set; }
        public string State { get; set; }
        public DateTime QueuedTimestamp { get; set; }
        public DateTime FinishedTimeStamp { get; set; }
        public AntivirusScanArgs Args { get; set; }
        public ScanFinishedDto FinishedScanResult { get; set; }
    }
}
