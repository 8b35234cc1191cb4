/*
 * Declares Authenticode signature checks against accepted certificate common names, for either a
 * file path or a running process.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalrotia.Spotlight.Common.Updater.CertificateTools;

internal interface IAuthenticodeVerifier
{
    AuthenticodeVerificationResult VerifySignature(string file, IEnumerable<string> validCommonNames);

    AuthenticodeVerificationResult VerifySignature(Process process, IEnumerable<string> validCommonNames);
}
