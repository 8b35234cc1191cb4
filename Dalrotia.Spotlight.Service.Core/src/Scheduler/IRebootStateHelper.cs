/*
 * Declares per-task checks for a reboot since the last start and marking a reboot as required.
 */
using Dalrotia.Spotlight.Common.Interface.Scheduler;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface IRebootStateHelper
    {
        bool IsRebootPerformedSinceLastStart(SchedulerTask task);

        void SetRebootRequiredState(SchedulerTask task);
    }
}
