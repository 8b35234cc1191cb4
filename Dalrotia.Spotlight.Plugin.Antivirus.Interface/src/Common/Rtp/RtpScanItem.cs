/*
 * One Rtp scan entry: process id, file path, malware name, scan result and an error number.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
    public struct RtpScanItem
    {
        public int Pid { get; set; }
        public string FilePath { get; set; }
        public string MalwareName { get; set; }
        public RtpScanResult ScanResult { get; set; }
        public int ErrorNumber { get; set; }
    }
}
