/*
 * Records through ISchedulerTester that the scheduler works, then returns 0.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.TestScheduler)]
    public class SchedulerTestTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SchedulerTestTask>();

        private readonly ISchedulerTester _schedulerTester;

        public SchedulerTestTask(ISchedulerTester schedulerTester)
        {
            _schedulerTester = schedulerTester;
        }

        /// <summary>
        /// Arguments are ignored and there is no failure path. Cancel has nothing to stop.
        /// </summary>
        public int Run(string[] args)
        {
            _logger.Debug("Scheduler test succeeded");

            _schedulerTester.MarkSchedulerWorks();

            return 0;
        }

        public void Cancel()
        {
            
        }
    }
}
