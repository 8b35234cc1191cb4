/*
 * Raw data for a detected file: source URL, size, detection name, content type, and the process id
 * and path involved.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public struct InfoOnFileDetected
    {
        public string Url { get; set; }
        public ulong FileSize { get; set; }
        public string DetectionName { get; set; }
        public string ContentType { get; set; }
        public int ProcessId { get; set; }
        public string ProcessPath { get; set; }
    }
}
