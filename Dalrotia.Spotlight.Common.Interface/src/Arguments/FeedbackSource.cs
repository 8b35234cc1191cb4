/*
 * Two feedback origins: General is 0 and the default, SmartScan is 1.
 */
namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    public enum FeedbackSource: int
    {
        General = 0,
        SmartScan = 1
    }
}
