using System.Security.AccessControl;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Mutexes;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.Tasks
{
    /// <summary>
    /// Runs once per invocation: waits out any installer holding the installation mutex, then
    /// reports the product service if it exists but is not running.
    /// </summary>
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.ServiceWatchdog)]
    public class ServiceWatchdogTask : IWorkerProcessTask
    {
        private readonly IServicesBackend _servicesBackend;
        private readonly IEventTracker _eventTracker;
        private readonly IMutexHelper _mutexHelper;

        public ServiceWatchdogTask(
            IServicesBackend servicesBackend,
            IEventTracker eventTracker,
            IMutexHelper mutexHelper)
        {
            _servicesBackend = servicesBackend;
            _eventTracker = eventTracker;
            _mutexHelper = mutexHelper;
        }

        public int Run(string[] args)
        {
            // Must come before the status check so the status is not read while an installation is
            // in progress.
            EnsureNoBootstrapperRunning();

            // A failed status query reports nothing; only a known, non-running status is tracked.
            if (_servicesBackend.GetServiceStatus(ProductDefinitions.ServiceName, out var status)
                && status != ServiceControllerStatus.Running)
            {
                _eventTracker.ServiceNotRunning(ProductDefinitions.ServiceName, status);
            }

            return 0;
        }

        public void Cancel()
        {
        }

        /// <summary>
        ///     The application upgrade can be performed by the Bootstrapper and Watchdog at the same time.
        ///     This method is to prevent concurrent upgrades from different processes.
        /// </summary>
        private void EnsureNoBootstrapperRunning()
        {
            // No existing mutex means no installer is running, so there is nothing to wait for.
            if (!_mutexHelper.TryOpenExisting(
                ProductDefinitions.InstallerMutexName,
                MutexRights.Synchronize,
                out IMutex installationStateMutex))
            {
                return;
            }

            using (installationStateMutex)
            {
                try
                {
                    // Blocks with no timeout until the installer releases the mutex; it is
                    // released at once because the wait is only for synchronization.
                    if (installationStateMutex.WaitOne())
                    {
                        installationStateMutex.ReleaseMutex();
                    }
                }
                catch
                {
                    // We might not be able to acquire the mutex due to running with different authorizations
                    // (e.g. the mutex is created in context of current user and we have no rights to
                    // acquire the mutex as local system user account)
                }
            }
        }
    }
}
