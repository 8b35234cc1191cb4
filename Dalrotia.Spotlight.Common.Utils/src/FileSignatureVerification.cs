using System;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// A file is ours when its Authenticode signature is valid and issued to one of the company's
    /// names.
    /// </summary>
    [ExportEx(typeof(IFileSignatureVerification))]
    public class FileSignatureVerification : IFileSignatureVerification
    {
        private readonly Lazy<IAuthenticodeVerifier> _verifier = new Lazy<IAuthenticodeVerifier>(() => new AuthenticodeVerifier());

        public bool IsDalrotiaSigned(string fileName) => _verifier.Value.VerifySignature(fileName, KnownCommonNames.Dalrotia).IsSuccessful;
    }
}
