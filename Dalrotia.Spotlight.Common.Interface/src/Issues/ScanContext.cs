/*
 * Two real values, Background 0 and UserInitiated 1; the other five names are aliases, so a switch
 * can't list an alias beside its target.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public enum ScanContext : int
    {
        Background = 0,
        UserInitiated = 1,

        BackgroundScan = Background,
        Regular = UserInitiated,
        OnDemadScan = UserInitiated,
        Full = UserInitiated,
        AlwaysReport = UserInitiated
    }
}
