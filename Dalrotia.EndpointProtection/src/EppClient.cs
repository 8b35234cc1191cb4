using MessageRpc.Net;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Connection to the endpoint protection service. The service objects (Scanner, Quarantine,
    /// Firewall ...) are built on it and send their calls and subscriptions through it. Connect,
    /// IsConnected and the connection events are protected: a product class deriving from this
    /// one decides who may use them.
    /// </summary>
    public class EppClient : Client
    {
        /// <summary>
        /// The pipe the service answers on.
        /// </summary>
        public const string PipeName = "Dalrotia.EndpointProtection";

        public EppClient(string installPath) : base(PipeName)
        {
            InstallPath = installPath;
        }

        /// <summary>
        /// Folder of the service installation this client belongs to.
        /// </summary>
        public string InstallPath { get; }
    }
}
