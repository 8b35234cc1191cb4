/*
 * Declares an executor identified by a Guid with three boolean checks, each taking an ExecuteMode
 * and argument string.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerExecutor
    {
        Guid ExecutorId { get; }

        bool CanExecute(ExecuteMode mode, string arguments);

        bool Execute(ExecuteMode mode, string arguments);

        bool IsValidJob(ExecuteMode mode, string arguments);
    }
}
