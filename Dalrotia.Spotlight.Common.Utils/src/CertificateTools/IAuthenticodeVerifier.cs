using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.CertificateTools
{
    internal interface IAuthenticodeVerifier
    {
        /// <summary>
        /// A signature counts only when its common name is one of validCommonNames.
        /// </summary>
        AuthenticodeVerificationResult VerifySignature(System.Diagnostics.Process process, IEnumerable<string> validCommonNames);

        AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames);
    }
}
