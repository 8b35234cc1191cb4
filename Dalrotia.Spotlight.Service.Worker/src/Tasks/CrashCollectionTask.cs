/*
 * Reports collected crash records to telemetry as unhandled errors, tagging each with the source
 * "CrashCollector". Run passes each record returned by Collect to the event tracker in turn and
 * then returns 0. With no records it sends nothing. Cancel does nothing, so a collection that has
 * started runs to its end.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Telemetry.Exceptions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Cleanup;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogEntries;
using Dalrotia.Spotlight.Common.Utils.EventLogs.EventLogWriting;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Worker.CrashCollector;
using DryIocAttributes;
using Serilog;
using Serilog.Events;
using Dalrotia.Spotlight.Common.Utils.ProductResourceLocator;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.CrashCollection)]
    internal class CrashCollectionTask : IWorkerProcessTask
    {
        private readonly ICrashCollector _crashCollector;
        private readonly IEventTracker _eventTracker;

        public CrashCollectionTask(ICrashCollector crashCollector, IEventTracker eventTracker)
        {
            _crashCollector = crashCollector;
            _eventTracker = eventTracker;
        }

        public int Run(string[] args)
        {
            _crashCollector.Collect().ForEach(record =>
            {
                // Each record is sent separately with no try/catch, so an exception from the
                // tracker stops the remaining records from being reported.
                _eventTracker.UnhandledError(record, "CrashCollector");
            });

            return 0;
        }

        public void Cancel()
        { 
        }
    }
}
