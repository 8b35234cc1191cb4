/*
 * Reports a failed start of a named service to telemetry. The class is exported under two task
 * keys, so HandleServiceStartFailure and ServiceFailureActions both run this same code.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;
using System.Linq;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.HandleServiceStartFailure)]
    // The service's recovery runs the worker as "ServiceFailureActions <service name>" (the service's ServiceManager).
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.ServiceFailureActions)]
    public class HandleServiceStartFailureTask : IWorkerProcessTask
    {
        private readonly IEventTracker _eventTracker;

        private readonly ILogger _logger = LoggerFactory.GetLogger<HandleServiceStartFailureTask>();

        public HandleServiceStartFailureTask(IEventTracker eventTracker)
        {
            _eventTracker = eventTracker;
        }

        public int Run(string[] args)
        {
            // The service name is the first argument. Both a missing argument (null) and blank
            // text return 1 without sending anything.
            string serviceName = args.ElementAtOrDefault(0);
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                _logger.Warning("Missing service name");
                return 1;
            }

            // Any arguments after the first are ignored.
            _eventTracker.ServiceStartFailed(serviceName);
            return 0;
        }

        public void Cancel()
        { }
    }
}
