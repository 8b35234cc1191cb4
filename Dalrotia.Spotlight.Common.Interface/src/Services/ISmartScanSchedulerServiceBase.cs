/*
 * Gets and sets the smart scan schedule. SetSchedule returns only a status, so read back with
 * GetSchedule to see what was stored.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ISmartScanSchedulerServiceBase
    {
        SmartScanSchedulerGetScheduleResponse GetSchedule();
        DefaultResponse SetSchedule(SmartScanSchedulerSetScheduleArgs args);
    }
}
