namespace Dalrotia.Spotlight.Common.Communication.PipeRpc.Pipes
{
    using Dalrotia.Spotlight.Common.Utils.NativeApi;

    using DryIocAttributes;

    /// <summary>
    /// Default implementation of <see cref="INamedPipeTextStreamFactory"/> that creates instances of
    /// <see cref="NamedPipeClientTextStream"/> for client-side pipe communication
    /// and <see cref="NamedPipeHostTextStream"/> for server-side pipe communication.
    /// </summary>
    [ExportEx(typeof(INamedPipeTextStreamFactory), IfAlreadyExported.AppendNotKeyed)]
    internal class NamedPipeTextStreamFactory : INamedPipeTextStreamFactory
    {
        /// <summary>
        /// These dependencies are passed only to host streams; client streams do not verify their
        /// peer.
        /// </summary>
        private readonly IKernelApiWrapper _kernelApiWrapper;

        private readonly IPipeSignatureVerifier _signatureVerifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedPipeTextStreamFactory"/> class.
        /// </summary>
        /// <param name="signatureVerifier">The instance used to validate incoming pipe connection signatures.</param>
        /// <param name="kernelApiWrapper">The instance used to access kernel-level API functionality.</param>
        public NamedPipeTextStreamFactory(IPipeSignatureVerifier signatureVerifier, IKernelApiWrapper kernelApiWrapper)
        {
            this._signatureVerifier = signatureVerifier;
            this._kernelApiWrapper = kernelApiWrapper;
        }

        /// <summary>
        /// Creates an instance of <see cref="NamedPipeClientTextStream"/>.
        /// </summary>
        /// <param name="pipeName">Name of the pipe to connect to.</param>
        /// <returns>Instance of NamedPipeClientTextStream.</returns>
        public INamedPipeClientTextStream CreateClient(string pipeName)
        {
            // The client stream gets no verifier. Only the hosting side checks who is on the other
            // end.
            return new NamedPipeClientTextStream(pipeName);
        }

        /// <summary>
        /// Creates an instance of <see cref="NamedPipeHostTextStream"/>.
        /// </summary>
        /// <param name="pipeName">Name of the pipe to be created.</param>
        /// <returns>Instance of NamedPipeHostTextStream.</returns>
        public INamedPipeHostTextStream CreateHost(string pipeName)
        {
            // Each call creates a separate server instance of the pipe. Several hosts may share
            // one name up to MaxAllowedServerInstances.
            return new NamedPipeHostTextStream(pipeName, this._signatureVerifier, this._kernelApiWrapper);
        }
    }
}
