/*
 * Outcome of a real-time scan: clean, malware or error. The default value 0 is Clean.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
    public enum RtpScanResult
    {
        Clean = 0,
        Malware = 1,
        Error = 2
    }
}
