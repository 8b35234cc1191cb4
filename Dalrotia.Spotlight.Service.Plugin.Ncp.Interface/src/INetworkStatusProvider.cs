/*
 * Contract for getting a NetworkStatus through one parameterless call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Interface
{
    public interface INetworkStatusProvider
    {
        NetworkStatus GetStatus();
    }
}
