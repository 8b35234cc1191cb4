/*
 * Makes the broker reachable from other processes. Start first publishes the endpoint repository
 * as a resource at "/endpoints" under the broker's own host. It then opens a named pipe server
 * built from the listener factory. Stop closes that server and Dispose releases it.
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Endpoints;
using Dalrotia.Acp.Endpoints.NamedPipe;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes;
using System;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    [ExportEx(typeof(IManagedService))]
    public class AcpMessageBrokerEndpointService : IStartStoppable, IDisposable
    {
        private readonly IEndpointRepository _acpEndpointRepository;
        private readonly IAcpMessageBroker _acpMessageBroker;
        private readonly IAcpNamedPipeListenerFactory _namedPipeListenerFactory;
        /// <summary>
        /// Created in Start, so it is null before then; Stop and Dispose both tolerate that.
        /// </summary>
        private NamedPipeServer _acpNamedPipeServer;

        public AcpMessageBrokerEndpointService(
            IEndpointRepository acpEndpointRepository,
            IAcpMessageBroker acpMessageBroker,
            IAcpNamedPipeListenerFactory namedPipeListenerFactory)
        {
            _acpEndpointRepository = acpEndpointRepository;
            _acpMessageBroker = acpMessageBroker;
            _namedPipeListenerFactory = namedPipeListenerFactory;
        }

        public void Start()
        {
            RegisterEndpointRepository();
            _acpNamedPipeServer = new NamedPipeServer(_namedPipeListenerFactory);
            _acpNamedPipeServer.Start();
        }

        public void Stop()
        {
            _acpNamedPipeServer?.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup exists, so a call with disposing false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _acpNamedPipeServer?.Dispose();
            }
        }


        private void RegisterEndpointRepository()
        {
            var endpointsResourceLocation = new ResourceLocation(_acpMessageBroker.HostName, "/endpoints");
            var endpointResourceProvider = new ResourceProvider<IEndpoint>(_acpEndpointRepository as IResourceRepository<IEndpoint>, endpointsResourceLocation, _acpMessageBroker);
            // Requests to the endpoints location are answered by the provider's HandleMessage,
            // which works over the endpoint repository.
            _acpMessageBroker.RegisterResource(endpointsResourceLocation, endpointResourceProvider.HandleMessage);
        }
    }
}
