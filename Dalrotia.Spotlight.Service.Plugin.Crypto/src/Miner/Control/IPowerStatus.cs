/*
 * Reports through one read-only flag whether the machine is running on battery.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Crypto.Miner.Control
{
    public interface IPowerStatus
    {
        bool IsRunningOnBattery { get; }
    }
}
