/*
 * Supplies the name of the server pipe used for named-pipe communication.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.NamedPipes.Endpoint
{
    public interface INamedPipeConfiguration
    {
        string AcpServerPipeName { get; }
    }
}
