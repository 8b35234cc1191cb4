/*
 * Where a protection module change originated; unknown is 0, the default value.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum ProtectionModuleSource: int
    {
        unknown = 0,
        tile = 1,
        banner = 2,
        systray = 3,
        ipm = 4,
        automatic = 5
    }
}
