/*
 * Adds, updates, removes, lists and immediately runs scheduled tasks, and can record a task's last
 * run. Every call except add and list returns DefaultResponse<bool>. TaskExecuted reports
 * executions through SchedulerTaskExecutedArgs.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface ISchedulerServiceBase
    {
        event EventHandler<SchedulerTaskExecutedArgs> TaskExecuted;

        SchedulerAddTaskResponse AddTask(SchedulerAddTaskArgs args);
        DefaultResponse<bool> UpdateTask(SchedulerUpdateTaskArgs args);
        DefaultResponse<bool> RemoveTask(SchedulerTaskIdArgs args);
        SchedulerGetTasksResponse GetTasks(SchedulerGetTasksArgs args);
        DefaultResponse<bool> RunTaskNow(SchedulerTaskIdArgs args);
        DefaultResponse<bool> SetTaskLastRun(SchedulerSetTaskLastRunArgs args);
    }
}
