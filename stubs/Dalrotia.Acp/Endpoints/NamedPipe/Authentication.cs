// Replaces the pipe client authentication types of the maker's Dalrotia.Acp library (token, extractor, authorization service, pipe security).
using System;
using System.ComponentModel;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Dalrotia.Acp.Endpoints.NamedPipe
{
    public enum NamedPipeAuthenticationResult
    {
        Denied,
        Authentication
    }

    /// <summary>What is known of the process on the client end of a pipe.</summary>
    public class NamedPipeAuthenticationToken
    {
        public NamedPipeAuthenticationToken(int processId)
        {
            ProcessId = processId;
        }

        public int ProcessId { get; }
    }

    /// <summary>Decides whether the client process of a pipe may talk to the broker.</summary>
    public interface IAuthenticodeNamedPipeAuthorizationService
    {
        NamedPipeAuthenticationResult Authenticate(NamedPipeAuthenticationToken namedPipeAuthenticationToken);
    }

    public interface INamedPipeAuthTokenExtractor
    {
        NamedPipeAuthenticationToken Extract(NamedPipeServerStream pipeServerStream);
    }

    /// <summary>Reads the client's process id from a connected pipe through GetNamedPipeClientProcessId.</summary>
    public class NamedPipeAuthTokenExtractor : INamedPipeAuthTokenExtractor
    {
        public virtual NamedPipeAuthenticationToken Extract(NamedPipeServerStream pipeServerStream)
        {
            if (!GetNamedPipeClientProcessId(pipeServerStream.SafePipeHandle.DangerousGetHandle(), out var processId))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return new NamedPipeAuthenticationToken((int)processId);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId);
    }

    /// <summary>Access rules for the broker's pipes.</summary>
    public static class PipeSecurityFactory
    {
        /// <summary>
        /// SYSTEM and the administrators always have full control. <paramref name="allowAuthenticatedUsers"/> lets any
        /// signed-in user read and write (pipes that other programs use); <paramref name="allowInteractiveUsers"/> lets
        /// the users of interactive sessions read and write (the product's own user interface).
        /// </summary>
        public static PipeSecurity CreatePipeSecurity(bool allowAuthenticatedUsers, bool allowInteractiveUsers)
        {
            var security = new PipeSecurity();
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            if (allowAuthenticatedUsers)
            {
                security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }

            if (allowInteractiveUsers)
            {
                security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.InteractiveSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }

            return security;
        }
    }
}
