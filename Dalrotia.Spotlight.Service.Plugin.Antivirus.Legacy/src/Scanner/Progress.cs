/*
 * Plain settable container for a scan's state: completion flags, a percentage, per-category item
 * counts and the last scanned item. It holds no logic, and nothing limits Percent to a range.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    public class Progress
    {
        public bool Success { get; set; }

        public bool Finished { get; set; }

        public double Percent { get; set; }

        public int Detected { get; set; }

        public int Scanned { get; set; }

        public int Skipped { get; set; }

        public int Uploaded { get; set; }

        public int Cleaned { get; set; }

        public string LastScanned { get; set; }

        public bool Repairing { get; set; }
    }
}
