/*
 * Declares processor descriptors; core count and clock speed are strings, not numbers.
 */
namespace Dalrotia.Spotlight.Service.Core.Devices.Hardware
{
    public interface IProcessor
    {
        string Id { get; }

        string Name { get; }

        string NumberOfCores { get; }

        string Manufacturer { get; }

        string MaxClockSpeed { get; }
    }
}
