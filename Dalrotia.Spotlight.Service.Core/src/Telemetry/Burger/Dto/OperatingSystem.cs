/*
 * Lists operating systems with explicit values; Unknown is 0 and so is the default. Inside this
 * namespace, the name OperatingSystem refers to this enum, not to System.OperatingSystem.
 */
namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger.Dto
{
    enum OperatingSystem
    {
        Unknown = 0,        
        Windows = 1,
        Osx = 2,
        Ios = 3,
        Linux = 4,
        Android = 5,
        ChromeOs = 6
    }
}
