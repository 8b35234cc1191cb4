namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.NativeApi;

    using Serilog.Events;

    using System;
    using System.Diagnostics;
    using System.IO.Pipes;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents a host-side named pipe stream responsible for managing the lifecycle of
    /// a client connection, validating the signature of the connected client, and capturing caller identity.
    /// </summary>
    internal sealed class NamedPipeHostTextStream : NamedPipeTextStream<NamedPipeServerStream>, INamedPipeHostTextStream
    {
        /// <summary>
        /// Both dependencies act on the connected pipe handle, so they are only meaningful after
        /// WaitForConnectionAsync has completed.
        /// </summary>
        private readonly IKernelApiWrapper _kernelApiWrapper;
        private readonly IPipeSignatureVerifier _signatureVerifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeHostTextStream"/> class,
        /// creating a host-side named pipe stream with the specified pipe name and configuring
        /// the required security settings. Also sets up the logger, signature verifier, and
        /// kernel API wrapper for validating connections and retrieving caller identity.
        /// </summary>
        /// <param name="pipeName">The name of the named pipe to create.</param>
        /// <param name="signatureVerifier">The instance used to validate pipe connection signatures.</param>
        /// <param name="kernelApiWrapper">The instance used to retrieve client process information.</param>
        public NamedPipeHostTextStream(string pipeName, IPipeSignatureVerifier signatureVerifier, IKernelApiWrapper kernelApiWrapper)
            : base(pipeName, CreateStream(pipeName), LoggerFactory.GetLogger<NamedPipeHostTextStream>())
        {
            _signatureVerifier = signatureVerifier;
            _kernelApiWrapper = kernelApiWrapper;
        }

        /// <summary>
        /// Gets the process identifier (PID) of the connected named pipe client.
        /// </summary>
        /// <value>
        /// The numeric identifier of the operating system process that initiated the connection.
        /// This value is determined via the connected pipe handle.
        /// </value>
        public uint CallerProcessId { get; private set; }

        /// <summary>
        /// Gets the Terminal Services session identifier in which the connected client process is running.
        /// </summary>
        /// <value>
        /// The session ID of the caller process. In the context of Spotlight, this is typically
        /// the user session ID of the interactive user (e.g., the logged-on Windows user).
        /// </value>
        public uint CallerSessionId { get; private set; }

        /// <summary>
        /// Waits asynchronously until a client process establishes a connection to the host-side named pipe.
        /// This method blocks until a client connect action successfully completes or the given cancellation token is signaled.
        /// </summary>
        /// <param name="cancellationToken">
        /// A <see cref="CancellationToken"/> used to propagate signals to cancel the connection wait operation.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> representing the asynchronous wait operation.
        /// The task completes when a client successfully connects to the named pipe.
        /// </returns>
        public Task WaitForConnectionAsync(CancellationToken cancellationToken)
        {
            Logger.Verbose("Host stream for {PipeName}: waiting for connection...", PipeName);
            // The returned task completes when a client connects. IsSignatureValid and
            // TryCaptureCaller read the client from the connected handle, so call them only after
            // this task finishes.
            return InnerStream.WaitForConnectionAsync(cancellationToken);
        }

        /// <summary>
        /// Performs immediate disconnects of the active client pipe, closing the established connection.
        /// </summary>
        public void Disconnect()
        {
            Logger.Verbose("Disconnecting host stream for {PipeName}", PipeName);
            // Disconnect frees this server instance so that WaitForConnectionAsync can accept the
            // next client on the same stream object.
            InnerStream.Disconnect();
        }

        /// <summary>
        /// Validates whether the connected client is signed by the vendor.
        /// </summary>
        /// <returns>
        /// A boolean indicating whether the vendor's code signing is valid.
        /// </returns>
        public bool IsSignatureValid()
        {
            // The timing covers only the verifier call, and the elapsed milliseconds are logged
            // with the result.
            var watch = new Stopwatch();
            watch.Start();

            var signatureValid = _signatureVerifier.IsDalrotiaSignedClient(InnerStream);
            // A failed check logs at Warning so rejected clients appear at default log levels,
            // while passing checks stay at Verbose.
            var logLevel = signatureValid ? LogEventLevel.Verbose : LogEventLevel.Warning;
            Logger.Write(logLevel, "Signature check for {PipeName}. IsSignatureValid: {Result}. Check duration: {Duration}", PipeName, signatureValid, watch.ElapsedMilliseconds);
            return signatureValid;
        }

        /// <summary>
        /// Attempts to retrieve the process identifier and session identifier of the connected named pipe client
        /// using underlying native kernel calls invoked through the <see cref="IKernelApiWrapper"/>.
        /// Stores any successfully read values in the corresponding caller identity properties.
        /// </summary>
        /// <returns>
        /// <c>true</c> if both caller PID and caller session ID were successfully retrieved; <c>false</c> otherwise or upon error.
        /// </returns>
        public bool TryCaptureCaller()
        {
            try
            {
                // The raw handle is only valid while InnerStream is alive and must not be used
                // after Dispose.
                var handle = InnerStream.SafePipeHandle.DangerousGetHandle();
                // sessionId needs an initial value because the session call is skipped by
                // short-circuit when the process-id call fails.
                uint sessionId = 0;
                // Both ids must be read before either property is written. After a failure the
                // properties keep their previous values, which are 0 on a fresh stream.
                if (!_kernelApiWrapper.GetNamedPipeClientProcessId(handle, out uint procId)
                    || !_kernelApiWrapper.GetNamedPipeClientSessionId(handle, out sessionId))
                {
                    Logger.Warning("Could not read the caller identity of {PipeName}", PipeName);
                    return false;
                }
                CallerProcessId = procId;
                CallerSessionId = sessionId;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a disposed stream, is reported as false
                // instead of being propagated.
                Logger.Error(ex, "Failed to read the caller identity of {PipeName}", PipeName);
                return false;
            }
        }

        // PipeOptions.WriteThrough - operations are not cached in memory, so every write is immediately passed to the operating system’s pipe buffer.
        // This eliminates memory caching at the stream level, ensuring that data is immediately sent to the underlying communication layer
        private static NamedPipeServerStream CreateStream(string pipeName)
            => new NamedPipeServerStream(
                pipeName: pipeName,
                direction: PipeDirection.InOut,
                maxNumberOfServerInstances: NamedPipeServerStream.MaxAllowedServerInstances,
                transmissionMode: PipeTransmissionMode.Byte,
                options: PipeOptions.WriteThrough | PipeOptions.Asynchronous,
                inBufferSize: 1024,
                outBufferSize: 1024,
                pipeSecurity: GetPipeSecurity());

        /// <summary>
        /// Every rule grants read/write plus attribute and permission reads. Only the current
        /// process identity also gets CreateNewInstance, so only it can open further server
        /// instances under this pipe name.
        /// </summary>
        private static PipeSecurity GetPipeSecurity()
        {
            var pipeSecurity = new PipeSecurity();
            // BUILTIN USERS, applies to all local users
            var builtInUsersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

            // AUTHENTICATED USER, applies to all logged in user sessions (local users, Terminal Server Client users, Google SignIn users
            var authenticatedUserSid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);

            var accRule =
                new PipeAccessRule(
                    builtInUsersSid,
                    PipeAccessRights.ReadWrite |
                    PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                    PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                    PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                    AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            accRule =
                new PipeAccessRule(
                    authenticatedUserSid,
                    PipeAccessRights.ReadWrite |
                    PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                    PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                    PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                    AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            // CreateNewInstance is granted here alone. Each new NamedPipeHostTextStream with the
            // same name is another instance and depends on this right.
            accRule =
                new PipeAccessRule(
                    WindowsIdentity.GetCurrent().Name,
                    PipeAccessRights.ReadWrite |
                    PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                    PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                    PipeAccessRights.CreateNewInstance |
                    PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                    AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            // SYSTEM SID is used by the service's login
            var localSystemSid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            accRule = new PipeAccessRule(
                localSystemSid,
                PipeAccessRights.ReadWrite |
                PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            // LOCAL SERVICE is used by sense.exe for licence validation
            var localServiceSid = new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null);
            accRule = new PipeAccessRule(
                localServiceSid,
                PipeAccessRights.ReadWrite |
                PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            // Frist party programs need R/W to log generic logs
            var communicationSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // This rule applies to every account. Connecting clients are therefore told apart by
            // the signature and directory checks in IsSignatureValid, not by this ACL.
            accRule = new PipeAccessRule(
                communicationSid,
                PipeAccessRights.ReadWrite |
                PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes |
                PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes |
                PipeAccessRights.ReadPermissions | PipeAccessRights.Synchronize,
                AccessControlType.Allow);

            pipeSecurity.AddAccessRule(accRule);

            return pipeSecurity;
        }
    }
}
