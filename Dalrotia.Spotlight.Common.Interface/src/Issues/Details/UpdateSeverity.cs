/*
 * None is 0 and the default; severities then run from Critical at 1 to Low at 4.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    public enum UpdateSeverity
    {
        None,
        Critical,
        Important,
        Moderate,
        Low
    }
}
