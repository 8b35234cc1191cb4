/*
 * Running scan snapshot: float progress, totals to scan and scanned, infected and clean counts,
 * and the current file name.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models
{
    public class ScanProgressDto
    {
        public float Progress { get; set; }
        public long TotalToBeScanned { get; set; }
        public long Infected { get; set; }
        public long Clean { get; set; }
        public long TotalScanned { get; set; }
        public string CurrentFileName { get; set; }
    }
}
