/*
 * Builds listeners for the ACP server named pipe. Each CreateListener call makes a new
 * DuplexNamedPipeChannel on the configured pipe name, using one shared PipeSecurity, the
 * authorization service and the token extractor. It then attaches a NamedPipeAdapter to that
 * channel. The adapter links the channel to a new handshake processor, a new remote message
 * processor bound to the message broker and its host name, the endpoint repository and an
 * availability monitor factory. The injected collaborators are held for the factory's lifetime and
 * shared by every listener, while the processors are created fresh per listener.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Endpoints;
using Dalrotia.Acp.Endpoints.NamedPipe;
using Dalrotia.Acp.Endpoints.NamedPipe.Monitor;
using Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.Endpoint;
using DryIocAttributes;
using System.IO.Pipes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes
{
    [ExportEx(typeof(IAcpNamedPipeListenerFactory))]
    public class AcpNamedPipeListenerFactory : IAcpNamedPipeListenerFactory
    {
        private readonly INamedPipeConfiguration _namedPipeConfig;
        private readonly IAuthenticodeNamedPipeAuthorizationService _authenticationService;
        private readonly INamedPipeAuthTokenExtractor _namedPipeAuthTokenExtractor;
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly IEndpointRepository _endpointRepository;
        private readonly PipeSecurity _pipeSecurity;

        public AcpNamedPipeListenerFactory(
            INamedPipeConfiguration namedPipeConfig,
            IAuthenticodeNamedPipeAuthorizationService authenticationService,
            INamedPipeAuthTokenExtractor namedPipeAuthTokenExtractor,
            IAcpMessageBroker acpMessageBroker,
            IEndpointRepository endpointRepository)
        {
            _namedPipeConfig = namedPipeConfig;
            _authenticationService = authenticationService;
            _namedPipeAuthTokenExtractor = namedPipeAuthTokenExtractor;
            _acpMessageBroker = acpMessageBroker;
            _endpointRepository = endpointRepository;
            // The pipe security object is built once here and reused for every channel this
            // factory creates.
            _pipeSecurity = PipeSecurityFactory.CreatePipeSecurity(false, true);
        }

        /// <summary>
        /// closeNamedpipe is passed unchanged to the channel constructor.
        /// </summary>
        public INamedPipeListener CreateListener(bool closeNamedpipe)
        {
            var channel = new DuplexNamedPipeChannel(_namedPipeConfig.AcpServerPipeName,
                                                     _pipeSecurity,
                                                     _authenticationService,
                                                     _namedPipeAuthTokenExtractor,
                                                     closeNamedpipe);

            // The adapter is assigned after construction because it takes the channel itself as
            // its first argument. The channel, now wired, is what the caller receives as the
            // listener.
            channel.NamedPipeAdapter = new NamedPipeAdapter(
                channel,
                new HandshakeProcessor(),
                new RemoteMessageProcessor(_acpMessageBroker, new RemoteResourceRegistrator(_acpMessageBroker), _acpMessageBroker.HostName),
                _endpointRepository,
                new NamedPipeAvailabilityMonitorFactory(),
                _acpMessageBroker.HostName,
                false);

            return channel;
        }
    }
}
