/*
 * Implicit values: Detected 0 (the default), Resolved 1, SkippedPartialFixLimitReached 2.
 */
namespace Dalrotia.Spotlight.Common.Interface.Issues
{
    public enum State
    {
        Detected,
        Resolved,
        SkippedPartialFixLimitReached
    }
}
