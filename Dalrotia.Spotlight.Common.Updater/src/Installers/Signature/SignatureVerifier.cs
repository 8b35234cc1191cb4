/*
 * Turns Authenticode verification into plain yes or no answers about a file's signature. Both
 * public checks pass the file's full path and a set of accepted common names, one fixed and one
 * supplied by the caller, through a shared wrapper that reads IsSuccessful. Any exception thrown
 * during verification is logged and turned into false, so callers see a crashed check the same as
 * a failed one.
 */
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using DryIocAttributes;
using Serilog;
using System;
using System.IO;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Common.Updater.Installers.Signature;

[ExportEx(typeof(ISignatureVerifier))]
internal sealed class SignatureVerifier : ISignatureVerifier
{
    private readonly ILogger _logger = LoggerFactory.GetLogger<SignatureVerifier>(Component.Spotlight);
    private readonly IAuthenticodeVerifier _verifier;

    public SignatureVerifier()
    {
        _verifier = new AuthenticodeVerifier();
    }

    public bool IsDalrotiaSigned(FileInfo fileInfo)
    {
        return IsVerificationSuccessful(() => _verifier.VerifySignature(fileInfo.FullName, KnownCommonNames.Dalrotia));
    }

    public bool IsSigned(FileInfo fileInfo, string[] validCommonNames)
    {
        return IsVerificationSuccessful(() => _verifier.VerifySignature(fileInfo.FullName, validCommonNames));
    }

    private bool IsVerificationSuccessful(Func<AuthenticodeVerificationResult> verificationFunc)
    {
        try
        {
            return verificationFunc.Invoke().IsSuccessful;
        }
        catch (Exception e)
        {
            _logger.Error(e, "Failed to verify signature");
            return false;
        }
    }
}
