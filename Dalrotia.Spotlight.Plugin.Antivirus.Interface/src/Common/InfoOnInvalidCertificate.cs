/*
 * Raw data on an invalid certificate: its domain and thumbprint, plus the process id and path
 * involved.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public struct InfoOnInvalidCertificate
    {
        public string CertificateDomain { get; set; }
        public string CertificateThumbprint { get; set; }
        public int ProcessId { get; set; }
        public string ProcessPath { get; set; }
    }
}
