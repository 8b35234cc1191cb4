/*
 * Six launch kinds with explicit values 0 to 5, AutoRun and Startup each split into All and
 * Current.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    public enum StartupEntryStartKind: int
    {
        AutoRunAll = 0,
        AutoRunCurrent = 1,
        StartupAll = 2,
        StartupCurrent = 3,
        Service = 4,
        Scheduler = 5
    }
}
