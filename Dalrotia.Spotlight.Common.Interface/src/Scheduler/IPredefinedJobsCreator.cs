/*
 * Creates the predefined jobs in a single call and reports the outcome as a bool.
 */
namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    public interface IPredefinedJobsCreator
    {
        bool Create();
    }
}
