/*
 * Authorizes a named pipe client by the process behind it: the process id from the authentication
 * token is looked up and passed to the Authenticode process check.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.Endpoint
{
    using System.Diagnostics;
    using Dalrotia.Acp.Endpoints.NamedPipe;
    using DryIocAttributes;
    using Spotlight.Service.Core.Utils;

    [ExportEx(typeof(IAuthenticodeNamedPipeAuthorizationService))]
    public class AuthenticodeNamedPipeAuthorizationService : IAuthenticodeNamedPipeAuthorizationService
    {
        private readonly IAuthenticodeProcessAuthorizationService _authenticodeProcessAuthorizationService;

        public AuthenticodeNamedPipeAuthorizationService(IAuthenticodeProcessAuthorizationService authenticodeProcessAuthorizationService)
        {
            _authenticodeProcessAuthorizationService = authenticodeProcessAuthorizationService;
        }

        public NamedPipeAuthenticationResult Authenticate(NamedPipeAuthenticationToken namedPipeAuthenticationToken)
        {
            try
            {
                var process = Process.GetProcessById(namedPipeAuthenticationToken.ProcessId);
                return _authenticodeProcessAuthorizationService.IsProcessAuthorized(process) ? NamedPipeAuthenticationResult.Authentication : NamedPipeAuthenticationResult.Denied;
            }
            catch
            {
                return NamedPipeAuthenticationResult.Denied;
            }
        }
    }
}
