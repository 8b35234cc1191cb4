/*
 * Turns four command-line arguments into an install telemetry record, stamps it with the current
 * UTC time from the injected clock and hands it to the install event storage. Parsing failures are
 * logged and become None instead of escaping as exceptions.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Setup;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.SendInstallEvent)]
    public class SendInstallEventTask : IWorkerProcessTask
    {
        private readonly IInstallEventStorage _installEventStorage;
        private readonly IClock _clock;

        private readonly ILogger _logger = LoggerFactory.GetLogger<SendInstallEventTask>();

        public SendInstallEventTask(IInstallEventStorage installEventStorage, IClock clock)
        {
            _installEventStorage = installEventStorage;
            _clock = clock;
        }

        /// <summary>
        /// Stores the install event for the service, which sends it once it runs. 0 when stored, 1
        /// when the arguments give no event.
        /// </summary>
        public int Run(string[] args)
        {
            // Match needs both branches to return an int. The None branch only supplies the exit
            // code, because the parse step has already logged why it failed.
            return CreateInstallTelemetryData(args).Match(
                telemetryData =>
                {
                    _installEventStorage.Store(telemetryData);
                    return 0;
                },
                () => 1);
        }

        public void Cancel()
        { }

        /// <summary>
        /// The argument order is silent flag, update flag, type, error code. For example, "0 1 3
        /// -5" gives Silent=false, Update=true, Type=3 and ErrorCode=-5. Any count other than four,
        /// including zero, returns None.
        /// </summary>
        private Maybe<InstallTelemetryData> CreateInstallTelemetryData(string[] args)
        {
            if (args.Length != 4)
            {
                _logger.Warning("Invalid number of arguments: {CmdLine}", string.Join(" ", args));

                return Maybe.None;
            }

            try
            {
                InstallTelemetryData telemetryData = new InstallTelemetryData();
                telemetryData.Silent = args[0] == "1";
                telemetryData.Update = args[1] == "1";
                telemetryData.Type = Convert.ToInt32(args[2]);
                telemetryData.ErrorCode = Convert.ToInt32(args[3]);
                // The timestamp records when this worker parsed the arguments, which can differ
                // from when the stored event is later sent.
                telemetryData.Timestamp = _clock.UtcNow;

                return telemetryData;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to create an install event");

                return Maybe.None;
            }
        }
    }
}
