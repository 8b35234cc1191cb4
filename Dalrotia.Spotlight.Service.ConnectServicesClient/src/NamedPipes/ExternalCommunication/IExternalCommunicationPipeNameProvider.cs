/*
 * Supplies, as a string, the pipe name for the external communication channel.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.ExternalCommunication
{
    public interface IExternalCommunicationPipeNameProvider
    {
        string PipeName { get; }
    }
}
