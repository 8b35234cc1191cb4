/*
 * Contract for reading the scheduler jobs asynchronously and writing back a single job; the read
 * delivers the whole job list as one task result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Functional.AsyncUtils;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Telemetry;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scheduler
{
    public interface IAntivirusScheduler
    {
        Task<List<SchedulerJob>> GetSchedulerJobsAsync();
        /// <summary>
        /// Synchronous and without a result, so callers get no success flag from an update.
        /// </summary>
        void UpdateSchedulerJob(SchedulerJob schedulerJob);
    }
}
