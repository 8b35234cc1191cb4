/*
 * Final tally of a scan: scanned, infected and repaired counts, the quarantined count, the
 * detection list, and whether a rescue medium or a reboot is needed.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    public struct ScanFinishedDto
    {
        public ulong Scanned { get; set; }
        public ulong Infected { get; set; }
        public ulong Repaired { get; set; }
        public int Quarantined { get; set; }
        public List<DetectionItem> Detections { get; set; }
        public bool IsRescueMediumNeeded { get; set; }
        public bool IsRebootNeeded { get; set; }
    }
}
