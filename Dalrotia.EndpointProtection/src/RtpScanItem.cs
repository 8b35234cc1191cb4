using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A file access scanned by real-time protection.
    /// </summary>
    [DataContract]
    public struct RtpScanItem
    {
        [DataMember(Name = "pid")]
        public int Pid { get; set; }

        [DataMember(Name = "filePath")]
        public string FilePath { get; set; }

        [DataMember(Name = "malwareName")]
        public string MalwareName { get; set; }

        [DataMember(Name = "scanResult")]
        public RtpScanResult ScanResult { get; set; }

        [DataMember(Name = "errorNumber")]
        public int ErrorNumber { get; set; }
    }
}
