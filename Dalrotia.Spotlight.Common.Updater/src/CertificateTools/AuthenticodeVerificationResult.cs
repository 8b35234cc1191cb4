using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools
{
    /// <summary>
    /// Authenticode verification result.
    /// </summary>
    internal class AuthenticodeVerificationResult
    {
        /// <summary>
        /// Constructor that sets error.
        /// </summary>
        /// <param name="error">Authenticode error.</param>
        public AuthenticodeVerificationResult(AuthenticodeError error) =>
            Error = error;

        /// <summary>
        /// Constructor that sets error and certificate.
        /// </summary>
        /// <param name="error">Authenticode error.</param>
        /// <param name="certificate">Executable certificate.</param>
        internal AuthenticodeVerificationResult(AuthenticodeError error, X509Certificate2 certificate)
            : this(error) =>
            Certificate = certificate;

        /// <summary>
        /// Indicates if verification has been and status is successful.
        /// </summary>
        public bool IsSuccessful => Error == AuthenticodeError.Success;

        /// <summary>
        /// Authenticode error that has been encountered.
        /// </summary>
        public AuthenticodeError Error { get; set; }

        /// <summary>
        /// Result of the WinVerifyTrust method.
        /// </summary>
        public uint TrustCheckResult { get; set; }

        /// <summary>
        /// Last win32 error.
        /// </summary>
        public int LastWin32Error { get; set; }

        /// <summary>
        /// Certificate associated with signed file.
        /// </summary>
        internal X509Certificate2 Certificate { get; set; }
    }
}
