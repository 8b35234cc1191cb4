using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Service.CertificateTools
{
    /// <summary>
    /// Holds information about the result Authenticode Signer (x509 Cert + timestamp if present) verification.
    /// </summary>
    internal class AuthenticodeVerificationResult
    {
        /// <summary>
        /// Certificate stays null. IsSuccessful depends only on Error. TrustCheckResult and
        /// LastWin32Error default to 0 and never affect it.
        /// </summary>
        public AuthenticodeVerificationResult(AuthenticodeError error)
        {
            Error = error;
        }

        /// <summary>
        /// The certificate is stored whatever the error value is, so a certificate can be present
        /// on a failed result.
        /// </summary>
        internal AuthenticodeVerificationResult(AuthenticodeError error, X509Certificate2 certificate)
            : this(error)
        {
            Certificate = certificate;
        }

        /// <summary>
        /// Indicates if the result was successful.
        /// </summary>
        public bool IsSuccessful => Error == AuthenticodeError.Success;

        /// <summary>
        /// Error code.
        /// </summary>
        public AuthenticodeError Error { get; set; }

        /// <summary>
        /// Trust error code.
        /// </summary>
        public uint TrustCheckResult { get; set; }

        /// <summary>
        /// Last win32 error.
        /// </summary>
        public int LastWin32Error { get; set; }

        /// <summary>
        /// Verified certificate
        /// </summary>
        internal X509Certificate2 Certificate { get; set; }
    }
}
