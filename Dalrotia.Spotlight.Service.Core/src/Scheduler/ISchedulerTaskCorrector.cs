/*
 * Declares three corrections, of schedule, run times and time stamps, each taking and returning a
 * SchedulerTask.
 */
using Dalrotia.Spotlight.Common.Interface.Scheduler;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerTaskCorrector
    {
        SchedulerTask CorrectSchedule(SchedulerTask task);

        SchedulerTask CorrectRunTimes(SchedulerTask task);

        SchedulerTask CorrectTimeStamps(SchedulerTask task);
    }
}
