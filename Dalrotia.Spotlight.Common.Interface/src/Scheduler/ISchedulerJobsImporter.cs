/*
 * Named importer of scheduler jobs whose Import takes a TimeSpan timeout and returns a bool.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    public interface ISchedulerJobsImporter
    {
        string Name { get; }

        bool Import(TimeSpan timeout);
    }
}
