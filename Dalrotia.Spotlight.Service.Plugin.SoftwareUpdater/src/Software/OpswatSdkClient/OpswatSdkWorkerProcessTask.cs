/*
 * Entry point of the SDK worker process. It takes the global single-instance guard, runs the SDK
 * host until the host returns, and maps the outcome to a process exit code. The guard is held for
 * the whole run and released on disposal, so a second worker started in the meantime exits with
 * AlreadyRunning.
 */
#region

using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.OpswatSdkClient)]
    internal sealed class OpswatSdkWorkerProcessTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpswatSdkWorkerProcessTask>();

        private readonly IOpswatSdkSingleInstanceFactory _singleInstanceFactory;
        /// <summary>
        /// Lazy, so the host and its dependencies are built only after the single-instance check
        /// passes.
        /// </summary>
        private readonly Lazy<IOpswatSdkHost> _opswatSdkHost;

        public OpswatSdkWorkerProcessTask(IOpswatSdkSingleInstanceFactory singleInstanceFactory, Lazy<IOpswatSdkHost> opswatSdkHost)
        {
            _singleInstanceFactory = singleInstanceFactory;
            _opswatSdkHost = opswatSdkHost;
        }

        public int Run(string[] args)
        {
            return (int) RunInternal();
        }

        /// <summary>
        /// Does nothing, so a run ends only when the host returns or throws.
        /// </summary>
        public void Cancel()
        {
        }

        private ExitCode RunInternal()
        {
            using (var singleInstance = _singleInstanceFactory.Create())
            {
                if (!singleInstance.IsFirst)
                {
                    _logger.Warning("Another instance of {Task} is already running. Exiting...", nameof(OpswatSdkWorkerProcessTask));
                    return ExitCode.AlreadyRunning;
                }

                try
                {
                    _opswatSdkHost.Value.Run();
                    return ExitCode.Ok;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to start connection service host");
                    return ExitCode.Error;
                }
            }
        }

        /// <summary>
        /// Run returns these as the process exit codes 0, 1 and 2.
        /// </summary>
        private enum ExitCode
        {
            Ok = 0,

            Error = 1,

            AlreadyRunning = 2
        }
    }
}
