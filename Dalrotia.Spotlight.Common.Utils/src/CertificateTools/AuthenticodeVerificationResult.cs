using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    internal class AuthenticodeVerificationResult
    {
        public AuthenticodeVerificationResult(AuthenticodeError error)
        {
            Error = error;
        }

        internal AuthenticodeVerificationResult(AuthenticodeError error, X509Certificate2 certificate)
            : this(error)
        {
            Certificate = certificate;
        }

        public bool IsSuccessful => Error == AuthenticodeError.Success;

        public AuthenticodeError Error { get; set; }

        public uint TrustCheckResult { get; set; }

        public int LastWin32Error { get; set; }

        internal X509Certificate2 Certificate { get; set; }
    }
}
