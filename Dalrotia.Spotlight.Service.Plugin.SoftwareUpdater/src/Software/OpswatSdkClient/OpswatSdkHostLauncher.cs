/*
 * Starts the SDK worker process at most once from this service and tears it down again. StartHost
 * checks its own field first. Then, under a lock, it checks the global mutex held by the worker's
 * single instance, so a worker started elsewhere also counts as running. The process is released
 * when it exits on its own, when it fails to start, or when the launcher is disposed, which
 * terminates it first. Each of these paths clears the field, so a later StartHost can launch a new
 * worker.
 */
#region

using System;
using System.Security.AccessControl;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Mutexes;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IOpswatSdkHostLauncher))]
    internal sealed class OpswatSdkHostLauncher : IOpswatSdkHostLauncher, IDisposable
    {
        private readonly object _locker = new object();

        private readonly IMutexHelper _mutexHelper;
        private readonly IWorkerProcessFactory _workerProcessFactory;

        /// <summary>
        /// None when no worker is tracked. It is set before Start is called so the exit handler and
        /// Dispose can already find the process.
        /// </summary>
        private Maybe<IWorkerProcess> _workerProcess;

        public OpswatSdkHostLauncher(IWorkerProcessFactory workerProcessFactory, IMutexHelper mutexHelper)
        {
            _workerProcessFactory = workerProcessFactory;
            _mutexHelper = mutexHelper;
        }

        public HostLauncherResult StartHost()
        {
            // Unlocked fast path; the same check is repeated under the lock before anything is
            // created.
            if (_workerProcess.HasValue())
            {
                return HostLauncherResult.AlreadyRunning;
            }

            lock (_locker)
            {
                if (_workerProcess.HasValue() || IsMutexSet())
                {
                    return HostLauncherResult.AlreadyRunning;
                }

                var workerProcess = _workerProcessFactory.Create(WorkerTaskId.OpswatSdkClient.ToString());

                _workerProcess = workerProcess.AsMaybe();
                workerProcess.Exited += OnWorkerProcessExited;

                var result = workerProcess.Start();

                if (result != ProcessStartResult.Ok)
                {
                    DisposeOfWorkerProcess();
                }

                // A failed start is reported as AlreadyRunning, after the process object has been
                // released.
                return result == ProcessStartResult.Ok ? HostLauncherResult.Ok : HostLauncherResult.AlreadyRunning;
            }
        }

        public void Dispose()
        {
            lock (_locker)
            {
                _workerProcess.MatchSome(proc =>
                {
                    proc.Terminate();
                    DisposeOfWorkerProcess();
                });
            }
        }

        private void OnWorkerProcessExited(object sender, EventArgs e)
        {
            DisposeOfWorkerProcess();
        }

        private void DisposeOfWorkerProcess()
        {
            lock (_locker)
            {
                _workerProcess.MatchSome(proc =>
                {
                    proc.Exited -= OnWorkerProcessExited;
                    proc.Dispose();
                    _workerProcess = Maybe<IWorkerProcess>.None;
                });
            }
        }

        /// <summary>
        /// Opening the mutex only probes whether it exists; the handle is closed at once, so this
        /// process never keeps it open.
        /// </summary>
        private bool IsMutexSet()
        {
            if (_mutexHelper.TryOpenExisting(OpswatSdkSingleInstanceFactory.GlobalMutexName, MutexRights.Synchronize,
                out var mutex))
            {
                mutex.Dispose();

                return true;
            }

            return false;
        }
    }
}
