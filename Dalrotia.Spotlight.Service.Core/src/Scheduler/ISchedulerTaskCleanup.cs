/*
 * Declares one call that removes obsolete scheduler tasks and returns nothing.
 */
namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerTaskCleanup
    {
        void RemoveObsoleteTasks();
    }
}
