/*
 * Restarts the background service and, unless asked to restart the service alone, also closes and
 * reopens the UI and tray processes around it. Run first gives the main UI 15 seconds to exit
 * before killing it, and kills the tray process at once. It then stops the service and starts it
 * again, each with a 30-second limit. Finally it launches the security tab and the tray. For each
 * process name, only the first process found is acted on.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.RestartSpotlightService)]
    public class RestartSpotlightServiceTask : IWorkerProcessTask
    {
        private readonly IServicesBackend _servicesBackend;
        private readonly IUiLauncher _uiLauncher;
        private readonly ISystrayLauncher _systrayLauncher;
        private readonly IProcessAccess _processAccess;

        private readonly TimeSpan _processOperationTimeout = TimeSpan.FromSeconds(15);
        private readonly TimeSpan _serviceOperationTimeout = TimeSpan.FromSeconds(30);

        public RestartSpotlightServiceTask(IServicesBackend servicesBackend, IUiLauncher uiLauncher, ISystrayLauncher systrayLauncher, IProcessAccess processAccess)
        {
            _servicesBackend = servicesBackend;
            _uiLauncher = uiLauncher;
            _systrayLauncher = systrayLauncher;
            _processAccess = processAccess;
        }

        public int Run(string[] args)
        {
            // The match is case-insensitive on any argument, so "/ServiceOnly" also counts. It
            // skips both UI blocks.
            bool serviceOnly = args.Select(x => x.ToLower()).Contains("/serviceonly");

            if (!serviceOnly)
            {
                WaitOrTerminateProcess(ProductDefinitions.MainUiFileName, _processOperationTimeout);
                TerminateProcess(ProductDefinitions.SystrayFileName);
            }

            string serviceName = ProductDefinitions.ServiceName;
            // The service is started again only if stopping succeeded within the timeout.
            // Otherwise Run carries on and still returns 0.
            if (_servicesBackend.EnsureStopped(serviceName, _serviceOperationTimeout))
            {
                _servicesBackend.EnsureStarted(serviceName, _serviceOperationTimeout);
            }

            // The UI is relaunched after the restart attempt whether or not that attempt
            // succeeded.
            if (!serviceOnly)
            {
                _uiLauncher.StartSecurityTab();
                _systrayLauncher.StartSystray();
            }
            return 0;
        }

        public void Cancel()
        { }

        private void WaitOrTerminateProcess(string processName, TimeSpan timeout)
        {
            // When no matching process exists, nothing happens. The using disposes the process
            // object whether the process exited in time or was killed.
            GetProcess(processName).MatchSome(process =>
            {
                using (process)
                {
                    if (!process.WaitForExit(timeout))
                        process.Kill();
                }
            });
        }

        private void TerminateProcess(string processName)
        {
            Maybe<IProcess> processMaybe = GetProcess(processName);
            processMaybe.MatchSome(process =>
                {
                    using (process)
                    {
                        process.Kill();
                    }
                }
            );
        }

        /// <summary>
        /// FirstOrNone gives None for an empty list and otherwise the first process. Any other
        /// processes with the same name are left alone here.
        /// </summary>
        private Maybe<IProcess> GetProcess(string processName)
        {
            return _processAccess.GetProcesses(processName).FirstOrNone();
        }
    }

}
