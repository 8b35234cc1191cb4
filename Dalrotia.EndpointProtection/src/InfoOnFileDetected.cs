using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A download blocked by web protection because its content was detected.
    /// </summary>
    [DataContract]
    public struct InfoOnFileDetected
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "fileSize")]
        public ulong FileSize { get; set; }

        [DataMember(Name = "detectionName")]
        public string DetectionName { get; set; }

        [DataMember(Name = "contentType")]
        public string ContentType { get; set; }

        [DataMember(Name = "processId")]
        public int ProcessId { get; set; }

        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }
    }
}
