/*
 * Declares the primary network interface's MAC address, given as a string.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    public interface IPrimaryNetworkInterface
    {
        string MacAddress { get; }
    }
}
