/*
 * Declares a single Configure call for the default scheduler tasks.
 */
namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerDefaultTasks
    {
        void Configure();
    }
}
