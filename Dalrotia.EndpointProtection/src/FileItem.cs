using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// One scanned file and its result.
    /// </summary>
    [DataContract]
    public struct FileItem
    {
        [DataMember(Name = "scanResult")]
        public FileScanResult ScanResult { get; set; }

        [DataMember(Name = "filePath")]
        public string FilePath { get; set; }
    }
}
