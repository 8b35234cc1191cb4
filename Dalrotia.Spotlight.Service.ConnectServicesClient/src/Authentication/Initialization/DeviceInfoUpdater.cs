/*
 * Scheduler executor that refreshes the backend record of this device. Execute accepts every mode
 * and argument, starts the work on a thread-pool thread and returns true before that work
 * finishes. The work fetches a current token and passes it to UpdateExistingDeviceAsync.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization
{
    [ExportEx(typeof(ISchedulerExecutor))]
    internal class DeviceInfoUpdater : ISchedulerExecutor
    {
        private readonly IDeviceInfoInitializer _deviceInfoInitializer;
        private readonly IOAuthTokenProvider _oAuthTokenProvider;
        private readonly ITaskRunner _taskRunner;

        private readonly ILogger _logger = LoggerFactory.GetLogger<DeviceInfoUpdater>();

        public DeviceInfoUpdater(
            IDeviceInfoInitializer deviceInfoInitializer,
            IOAuthTokenProvider oAuthTokenProvider,
            ITaskRunner taskRunner)
        {
            _deviceInfoInitializer = deviceInfoInitializer;
            _oAuthTokenProvider = oAuthTokenProvider;
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// Identifies this executor by the UpdateDevice entry of the shared executor definitions.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.UpdateDevice];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                try
                {
                    var token = await _oAuthTokenProvider.GetTokenAsync();
                    await _deviceInfoInitializer.UpdateExistingDeviceAsync(token);
                }
                catch (Exception e)
                {
                    // Failures from the token fetch or from the update are caught here and only
                    // logged as warnings, because Execute has already returned true.
                    _logger.Warning(e, "Could not update existing device");
                }
            });

            return true;
        }
    }
}
