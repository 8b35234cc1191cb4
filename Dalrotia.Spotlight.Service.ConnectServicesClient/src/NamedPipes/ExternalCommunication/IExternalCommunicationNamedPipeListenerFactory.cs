using Dalrotia.Acp.Endpoints.NamedPipe;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    /// <summary>
    /// The factory of listeners for the external communication pipe.
    /// </summary>
    public interface IExternalCommunicationNamedPipeListenerFactory : INamedPipeListenerFactory
    {
    }
}
