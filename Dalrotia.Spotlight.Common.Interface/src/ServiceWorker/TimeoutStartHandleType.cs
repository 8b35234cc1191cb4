/*
 * Result kinds for a start attempt. Started is 0, so an unassigned value reads as Started.
 */
namespace Dalrotia.Spotlight.Common.Interface.ServiceWorker
{
    public enum TimeoutStartHandleType
    {
        Started,
        Skipped,
        LimitReached,
        Failed,
        Error
    }
}
