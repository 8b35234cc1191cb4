/*
 * Sends telemetry events that were left unsent earlier, passing an attribute "Sent by Fallback
 * Telemetry Task" set to true. Run blocks on the tracker's async call through the task runner and
 * returns 0 once it completes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.FallbackTelemetry)]
    internal class FallbackTelemetryTask : IWorkerProcessTask
    {
        private readonly IUnsentEventsTracker _telemetry;
        private readonly ITaskRunner _taskRunner;

        public FallbackTelemetryTask(IUnsentEventsTracker telemetry, ITaskRunner taskRunner)
        {
            _telemetry = telemetry;
            _taskRunner = taskRunner;
        }

        public int Run(string[] args)
        {
            // A new dictionary is built on each run and handed to the tracker as extra attributes.
            var attr = new Dictionary<string, object> { { "Sent by Fallback Telemetry Task", true } };
            _taskRunner.RunOnThreadPoolThread(() => _telemetry.TrackUnsentEventsAsync(attr)).Wait();

            return 0;
        }

        public void Cancel()
        { }
    }
}
