/*
 * Gives the name of the host pipe that ClientConnectionService waits for and connects to.
 */
namespace Dalrotia.Spotlight.Common.Communication.Interface
{
    public interface ICommunicationConfiguration
    {
        string PipeName { get; }
    }
}
