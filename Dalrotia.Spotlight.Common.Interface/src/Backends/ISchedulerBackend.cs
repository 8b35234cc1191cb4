using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Microsoft.Win32.TaskScheduler;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    /// <summary>
    /// Wrapper around the Windows Task Scheduler, addressed by task name and folder path.
    /// </summary>
    public interface ISchedulerBackend
    {
        bool TaskExists(string taskName, string taskPath);

        /// <summary>
        /// Enables or disables an existing task
        /// </summary>
        /// <param name="taskName">Task's name</param>
        /// <param name="taskPath">Task's path</param>
        /// <param name="isEnabled">Enable task</param>
        /// <returns>True for success, false for failure</returns>
        bool EnableTask(string taskName, string taskPath, bool isEnabled);

        /// <summary>
        /// The return value tells whether the query worked; isEnabled is meaningful only when it is
        /// true.
        /// </summary>
        bool IsTaskEnabled(string taskName, string taskPath, out bool isEnabled);

        IEnumerable<IScheduledTask> GetAllTasks();

        /// <summary>
        /// createType decides whether an existing task of that path is created, updated or
        /// replaced.
        /// </summary>
        void RegisterTask(string path, string xmlText, TaskCreation createType);

        /// <summary>
        /// Takes the full task path, not a separate name and folder.
        /// </summary>
        IScheduledTask GetTask(string taskPath);

        void DeleteTask(string taskName);

        /// <summary>
        /// Writes the changes made to the task object back to the scheduler.
        /// </summary>
        void UpdateTask(IScheduledTask task);

        void RunTask(string taskName);
    }
}
