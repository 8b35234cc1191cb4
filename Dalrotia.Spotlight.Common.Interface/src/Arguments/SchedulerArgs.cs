/*
 * Task scheduler messages. They cover requests to add, update or list tasks, requests that act on
 * one task by Id, and notices that a task executed or that its last run time should be recorded.
 * SchedulerUpdateTaskArgs reuses every add field and adds the TaskId of the task being changed.
 * Listing filters by TaskOrigin.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    #region TaskIdArgs

    [Serializable]
    public class SchedulerTaskIdArgs : DefaultArgs
    {
        public Guid TaskId { get; set; }

        public bool UpdateSchedule { get; set; }
    }

    #endregion

    #region AddTask

    [Serializable]
    public class SchedulerAddTaskArgs : DefaultArgs
    {
        public string Name { get; set; }

        public TaskOrigin Origin { get; set; }

        public TaskSchedule Schedule { get; set; }

        public TaskPermissions Permissions { get; set; }

        public TaskExecutor Executor { get; set; }

        /// <summary>
        /// Free-form argument string passed along with the chosen executor.
        /// </summary>
        public string ExecutorArguments { get; set; }
    }

    [Serializable]
    public class SchedulerUpdateTaskArgs : SchedulerAddTaskArgs
    {
        public Guid TaskId { get; set; }
    }

    #endregion

    #region GetTasks

    [Serializable]
    public class SchedulerGetTasksArgs : DefaultArgs
    {
        public TaskOrigin Origin { get; set; }
    }

    #endregion

    #region TaskExecutedArgs

    [Serializable]
    public class SchedulerTaskExecutedArgs : DefaultArgs
    {
        public Guid TaskId { get; set; }
    }

    #endregion

    #region SetTaskLastRun

    [Serializable]
    public class SchedulerSetTaskLastRunArgs : DefaultArgs
    {
        public Guid TaskId { get; set; }

        /// <summary>
        /// The DateTime Kind is not fixed here, so the sender decides between local and UTC time.
        /// </summary>
        public DateTime LastRun { get; set; }
    }

    #endregion
}
