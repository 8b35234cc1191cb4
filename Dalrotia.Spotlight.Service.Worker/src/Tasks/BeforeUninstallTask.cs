/*
 * Runs the step that comes before an uninstall. It starts the early-start services, then may
 * report an uninstall event built from three command-line arguments, then blocks until the device
 * is unregistered. The uninstall data is parsed into a Maybe, so bad or missing arguments only
 * skip the event and do not prevent the unregistration. Run returns 0 once these steps complete.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Setup;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIoc;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.BeforeUninstall)]
    public class BeforeUninstallTask : IWorkerProcessTask
    {
        private readonly ISetupTelemetry _setupTelemetry;
        private readonly IDeviceRegistrar _deviceRegistrar;
        private readonly ITaskRunner _taskRunner;
        private readonly LazyEnumerable<IEarlyStartService> _services;

        private readonly ILogger _logger = LoggerFactory.GetLogger<BeforeUninstallTask>();

        public BeforeUninstallTask(ISetupTelemetry setupTelemetry, IDeviceRegistrar deviceRegistrar, ITaskRunner taskRunner, LazyEnumerable<IEarlyStartService> services)
        {
            _setupTelemetry = setupTelemetry;
            _deviceRegistrar = deviceRegistrar;
            _taskRunner = taskRunner;
            _services = services;
        }

        /// <summary>
        /// Starts the early-start services first, highest priority first as the service does (the
        /// ACP message broker the backend calls go through), then sends the uninstall event when
        /// the arguments give one and unregisters the device, waiting for the backend's answer.
        /// </summary>
        public int Run(string[] args)
        {
            // OrderByDescending is a stable sort, so a service with Priority 10 starts before one
            // with 5, and services with equal priority start in their enumeration order.
            foreach (var service in _services.OrderByDescending(service => service.Priority))
            {
                service.Start();
            }

            // MatchSome calls SendUninstallEvent only when the arguments parsed. On None nothing
            // is sent, and the run goes straight on to unregistering.
            CreateUninstallTelemetryData(args).MatchSome(_setupTelemetry.SendUninstallEvent);

            // Wait blocks the worker until the unregistration task finishes, so Run cannot return
            // before that call completes.
            _taskRunner.RunOnThreadPoolThread(() => _deviceRegistrar.UnregisterDeviceAsync()).Wait();

            return 0;
        }

        public void Cancel()
        { }

        /// <summary>
        /// Expects exactly three arguments: silent flag, type and error code. For example, "1 2 0"
        /// gives Silent=true, Type=2 and ErrorCode=0. Only the literal "1" counts as silent, so
        /// "true" or "01" give false.
        /// </summary>
        private Maybe<UninstallTelemetryData> CreateUninstallTelemetryData(string[] args)
        {
            if (args.Length != 3)
            {
                _logger.Warning("Invalid number of arguments: {CmdLine}", string.Join(" ", args));

                return Maybe.None;
            }

            try
            {
                UninstallTelemetryData telemetryData = new UninstallTelemetryData();
                telemetryData.Silent = args[0] == "1";
                // Convert.ToInt32 throws on text such as "abc" or on values outside Int32 range.
                // The catch below turns either case into None.
                telemetryData.Type = Convert.ToInt32(args[1]);
                telemetryData.ErrorCode = Convert.ToInt32(args[2]);

                return telemetryData;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to send an uninstall event");

                return Maybe.None;
            }
        }
    }
}
