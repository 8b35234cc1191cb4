namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Support;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.NativeApi;

    using DryIocAttributes;

    using Serilog;

    using System;
    using System.IO;
    using System.IO.Pipes;

    [ExportEx(typeof(IPipeSignatureVerifier), IfAlreadyExported.AppendNotKeyed)]
    internal class PipeSignatureVerifier : IPipeSignatureVerifier
    {
        private readonly IPipeClientDirectoryProvider _clientDirectoryProvider;

        private readonly IFileSignatureVerification _fileVerifier;

        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger(typeof(PipeSignatureVerifier), Component.Communication);

        private readonly IProcessAccess _processAccess;

        private readonly IKernelApiWrapper _kernelApiWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="PipeSignatureVerifier"/> class.
        /// </summary>
        /// <param name="fileVerifier">Code signing verification helper.</param>
        /// <param name="kernelApiWrapper">Native API access used to read the client process id.</param>
        public PipeSignatureVerifier(IFileSignatureVerification fileVerifier,
                                     IKernelApiWrapper kernelApiWrapper,
                                     IProcessAccess processAccess,
                                     IPipeClientDirectoryProvider clientDirectoryProvider)
        {
            _fileVerifier = fileVerifier;
            _kernelApiWrapper = kernelApiWrapper;
            _processAccess = processAccess;
            _clientDirectoryProvider = clientDirectoryProvider;
        }

        /// <summary>
        /// Verifies whether the process on the other side of the pipe runs from the trusted directory and is vendor-signed code.
        /// </summary>
        /// <param name="pipeStream"><see cref="NamedPipeServerStream"/> instance.</param>
        /// <returns>True if the client is vendor-signed code.</returns>
        public bool IsDalrotiaSignedClient(NamedPipeServerStream pipeStream)
        {
            // Without a client process id the client is always rejected.
            if (!this.TryGetClientProcId(pipeStream, out uint procId))
            {
                return false;
            }

            try
            {
                // The uint id is cast to int for the process lookup.
                using (IProcess proc = this._processAccess.GetProcessById((int)procId))
                {
                    // A missing image path becomes empty, and the directory check rejects an empty
                    // path.
                    string imagePath = proc.MainModuleFileName ?? string.Empty;

                    // Both checks must pass. The cheap path comparison runs first, so the
                    // signature is only checked for binaries in the trusted folder.
                    if (!this.IsInTrustedDirectory(imagePath))
                    {
                        return false;
                    }

                    return this._fileVerifier.IsDalrotiaSigned(imagePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure while inspecting the client, such as a process that has already
                // exited, rejects it.
                this._logger.Warning(ex, "Failed to check client pipe signature (Client Process Id: {ProcId}).", procId);
                return false;
            }
        }

        private bool IsInTrustedDirectory(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                return false;
            }

            string trustedDirectory = this._clientDirectoryProvider.TrustedClientDirectory;
            if (string.IsNullOrWhiteSpace(trustedDirectory))
            {
                return false;
            }

            // Only the exact folder matches, and subfolders are rejected. For example,
            // C:\Prod\app.exe and a trusted "C:\Prod\" both normalize to C:\Prod, ignoring case.
            return string.Equals(
                NormalizeDirectory(Path.GetDirectoryName(imagePath)),
                NormalizeDirectory(trustedDirectory),
                StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeDirectory(string directory)
        {
            // GetFullPath resolves relative segments such as ".." before the trailing separators
            // are trimmed.
            return Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Tries to get the process id of the client on the other side of the pipe.
        /// </summary>
        /// <param name="pipeStream"><see cref="PipeStream"/> instance.</param>
        /// <param name="procId">Process id of the client.</param>
        /// <returns>True if succeeded.</returns>
        private bool TryGetClientProcId(PipeStream pipeStream, out uint procId)
        {
            try
            {
                IntPtr handle = pipeStream.SafePipeHandle.DangerousGetHandle();
                return this._kernelApiWrapper.GetNamedPipeClientProcessId(handle, out procId);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Failed to get process id for client pipe");
                procId = 0;
                return false;
            }
        }
    }
}
