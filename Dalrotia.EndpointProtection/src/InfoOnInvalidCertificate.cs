using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// A connection whose server certificate did not validate.
    /// </summary>
    [DataContract]
    public struct InfoOnInvalidCertificate
    {
        [DataMember(Name = "certificateDomain")]
        public string CertificateDomain { get; set; }

        [DataMember(Name = "certificateThumbprint")]
        public string CertificateThumbprint { get; set; }

        [DataMember(Name = "processId")]
        public int ProcessId { get; set; }

        [DataMember(Name = "processPath")]
        public string ProcessPath { get; set; }
    }
}
