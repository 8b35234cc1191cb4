/*
 * Declares motherboard descriptors, all as strings, including model and serial number.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    public interface IMotherboard
    {
        string Model { get; }

        string Manufacturer { get; }

        string Name { get; }

        string Product { get; }

        string SerialNumber { get; }
    }
}
