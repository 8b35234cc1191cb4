/*
 * Declares a disposable task scheduler. Add, update, remove and run-now each report success as a
 * bool. Tasks can be looked up by Guid, or checked by a name and arguments pair. RunTaskNow's flag
 * chooses whether the schedule is updated, and TaskExecuted reports each run.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Scheduler;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface IScheduler : IDisposable
    {
        event EventHandler<TaskExecutedEventArgs> TaskExecuted;

        bool AddTask(SchedulerTask task);

        bool UpdateTask(SchedulerTask task);

        bool RemoveTask(Guid taskId);

        bool ContainsTask(Guid taskId);

        bool ContainsTask(string name, string arguments);

        SchedulerTask GetTask(Guid taskId);

        IEnumerable<SchedulerTask> Tasks { get; }

        bool RunTaskNow(Guid taskId, bool updateSchedule);
    }
}
