/*
 * Four outcomes plus Unknown at 0; the five names after Succeeded are all aliases of 4.
 */
namespace Dalrotia.Spotlight.Common.Interface
{
    public enum ProcessStartResult : int
    {
        Unknown = 0,
        FileUnavailable = 1,
        InvalidSignature = 2,
        ExecutionFailed = 3,
        Succeeded = 4,

        Success = Succeeded,
        Successful = Succeeded,
        Ok = Succeeded,
        Started = Succeeded,
        Signed = Succeeded
    }
}
