/*
 * Runs a NamedPipeServer for external communication as a managed service. Start builds a fresh
 * server from the injected listener factory and starts it, Stop closes it, and Dispose disposes
 * it. The server field is null until Start runs, so Stop and Dispose use null-conditional calls
 * and do nothing before the first Start.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Management;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    [ExportEx(typeof(IManagedService))]
    public class ExternalCommunicationEndpointService : IManagedService
    {
        private readonly IExternalCommunicationNamedPipeListenerFactory _externalCommunicationNamedPipeListenerFactory;
        private NamedPipeServer _externalNamedPipeServer;

        public ExternalCommunicationEndpointService(IExternalCommunicationNamedPipeListenerFactory externalCommunicationNamedPipeListenerFactory)
        {
            _externalCommunicationNamedPipeListenerFactory = externalCommunicationNamedPipeListenerFactory;
        }

        public void Start()
        {
            _externalNamedPipeServer = new NamedPipeServer(_externalCommunicationNamedPipeListenerFactory);
            _externalNamedPipeServer.Start();
        }

        public void Stop()
        {
            _externalNamedPipeServer?.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released, since the only resource held is the managed
        /// server.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _externalNamedPipeServer?.Dispose();
            }
        }
    }
}
