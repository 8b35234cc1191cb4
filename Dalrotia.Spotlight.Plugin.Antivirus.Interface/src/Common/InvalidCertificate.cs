/*
 * Immutable value describing an invalid certificate by domain and thumbprint together with a
 * process path; unlike InfoOnInvalidCertificate, it keeps no process id.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public readonly struct InvalidCertificate
    {
        public InvalidCertificate(string domain, string thumbprint, string processPath)
        {
            Domain = domain;
            Thumbprint = thumbprint;
            ProcessPath = processPath;
        }

        public string Domain { get; }

        public string Thumbprint { get; }

        public string ProcessPath { get; }
	}
}
