/*
 * Authorizes a process when its Id equals the current process's Id, and otherwise when the
 * Authenticode verifier accepts its signature for the known common name. The public constructor
 * creates its own verifier, and the internal one accepts an injected verifier.
 */
using System.Diagnostics;
using Dalrotia.Spotlight.Common.Interface.Utils;
using Dalrotia.Spotlight.Common.Utils.CertificateTools;
using DryIocAttributes;
using KnownCommonNames = Dalrotia.Spotlight.Service.Core.CertificateTools.KnownCommonNames;

namespace Dalrotia.Spotlight.Service.Core.Utils
{
    /// <summary>
    /// Lets a caller through only when it is this service's own process or carries a valid
    /// Authenticode signature for the Dalrotia common name.
    /// </summary>
    [ExportEx(typeof(IAuthenticodeProcessAuthorizationService))]
    public class AuthenticodeProcessAuthorizationService : IAuthenticodeProcessAuthorizationService
    {
        private readonly IAuthenticodeVerifier _authenticodeVerifier;

        public AuthenticodeProcessAuthorizationService()
            : this(new AuthenticodeVerifier())
        {
        }

        internal AuthenticodeProcessAuthorizationService(IAuthenticodeVerifier authenticodeVerifier)
        {
            _authenticodeVerifier = authenticodeVerifier;
        }

        public bool IsProcessAuthorized(Process process)
        {
            // The || short-circuits, so the signature check runs only for processes other than
            // this one.
            return IsOwnProcess(process) || IsValidDalrotiaProcess(process);
        }

        protected bool IsOwnProcess(Process process)
        {
            var currentProcessId = Process.GetCurrentProcess().Id;
            var actualProcessId = process.Id;

            return currentProcessId == actualProcessId;
        }

        protected bool IsValidDalrotiaProcess(Process process)
        {
            // Only IsSuccessful is used, and any other detail in the verification result is
            // dropped.
            return _authenticodeVerifier.VerifySignature(process, KnownCommonNames.Dalrotia).IsSuccessful;
        }
    }
}
