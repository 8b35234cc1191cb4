namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    public interface IPredefinedJobsUpdater
    {
        string Name { get; }

        /// <summary>
        /// Update the job.
        /// </summary>
        /// <returns> False if an exception occurs, true all other cases.</returns>
        bool Update();
    }
}
