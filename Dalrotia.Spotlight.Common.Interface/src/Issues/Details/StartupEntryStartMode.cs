/*
 * Start modes where Unknown is 3, not 0, so the default is Normal.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    public enum StartupEntryStartMode: int
    {
        Normal = 0,
        Delayed = 1,
        Disabled = 2,
        Unknown = 3
    }
}
