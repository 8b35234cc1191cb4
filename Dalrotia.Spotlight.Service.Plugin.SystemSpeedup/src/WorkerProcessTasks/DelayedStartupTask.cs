/*
 * Starts the delayed boot items for the current session as a worker process task, but only when
 * the scheduler check reports that the scheduler does not work. Run returns 0 in every case: when
 * the scheduler works, when no items are found, and when items are started.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Interfaces;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.SystemSpeedupDelayedStartupRunner)]
    public class DelayedStartupTask : IWorkerProcessTask
    {
        private readonly IBootDelayLoadHelper _bootDelayLoadHelper;
        private readonly ISchedulerTester _schedulerTester;
        private readonly ILogger _logger = LoggerFactory.GetLogger<DelayedStartupTask>();

        public DelayedStartupTask(IBootDelayLoadHelper bootDelayLoadHelper, ISchedulerTester schedulerTester)
        {
            _bootDelayLoadHelper = bootDelayLoadHelper;
            _schedulerTester = schedulerTester;
        }

        public int Run(string[] args)
        {
            //if the Scheduler works properly, it will do the DelayLoad, otherwise, we should try to delay load from this task
            if (_schedulerTester.CheckIfSchedulerWorks())
            {
                return 0;
            }

            DelayLoadBootOptimizer();

            return 0;
        }

        public void Cancel()
        {
        }

        private void DelayLoadBootOptimizer()
        {
            _logger.Debug("Delay load boot optimizer");

            // The session id comes from this worker process itself, so items are looked up for
            // whatever session the process runs in.
            int sessionId = Process.GetCurrentProcess().SessionId;

            var bootItems = _bootDelayLoadHelper.GetDelayedItems(sessionId);

            // An empty result is logged as a warning and nothing is started; otherwise all
            // returned items go to StartItems in one call.
            if (bootItems.Any() == false)
            {
                _logger.Warning("No delayed items found");

                return;
            }

            _logger.Debug("Start {Count} delayed boot items for session {SessionId}", bootItems.Count, sessionId);

            _bootDelayLoadHelper.StartItems(bootItems);
        }
    }
}
