/*
 * Hosts the service under the Windows service control manager. OnStart returns at once and does
 * the real startup on a task, which first waits for assembly verification, then resolves the
 * ServiceHost from the lazily built container and starts it. Stop, session and power handlers wait
 * on the verification and start tasks, so they never act before verification finishes. The
 * container and session dispatcher are lazy, so nothing is resolved from them before that wait.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIoc;
using Serilog;
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service
{
    public class ServiceApplicationContext : ServiceBase, IApplicationContext
    {
        /// <summary>
        /// Lazy, so the container is first built inside a handler after the verification wait,
        /// never in the constructor.
        /// </summary>
        private readonly Lazy<IContainer> _diContainer;
        private readonly Lazy<IWindowsUserSessionChangeDispatcher> _windowsUserSessionChangeDispatcher;
        private readonly Task _assembliesVerificationTask;
        private ServiceHost _serviceHost;
        private Task _startServiceTask;

        private static readonly Lazy<ILogger> Logger = new Lazy<ILogger>(() => LoggerFactory.GetLogger<ServiceApplicationContext>(Component.Base));
        /// <summary>
        /// Shared by stop and power handling; the warning text in OnStop repeats this 30 seconds.
        /// </summary>
        private static readonly TimeSpan WaitServiceReadyTimeout = TimeSpan.FromSeconds(30);

        public ServiceApplicationContext(Lazy<IContainer> diContainer, Task assembliesVerificationTask)
        {
            ServiceName = ProductDefinitions.ServiceName;
            CanHandleSessionChangeEvent = true;
            CanHandlePowerEvent = true;
            _diContainer = diContainer;

            _windowsUserSessionChangeDispatcher =
                new Lazy<IWindowsUserSessionChangeDispatcher>(() =>
                    _diContainer.Value.Resolve<IWindowsUserSessionChangeDispatcher>());

            _assembliesVerificationTask = assembliesVerificationTask;
        }

        public void Run()
        {
            // ServiceBase.Run blocks until the service stops.
            Run(this);
        }

        protected override void OnStart(string[] args)
        {
            // Startup runs on a task so OnStart returns quickly to the service control manager
            // while verification may still be running.
            _startServiceTask = Task.Run(() =>
            {
                _assembliesVerificationTask.Wait();

                Logger.Value.Information("Starting service...");
                Logger.Value.Information("{EntryAssembly} version: {Version} ({BuildDate})", Assembly.GetEntryAssembly().GetName().Name, ProductDefinitions.Version, ProductDefinitions.BuildDate);

                var diContainer = _diContainer.Value;

                _serviceHost = diContainer.Resolve<ServiceHost>();
                _serviceHost.StartServices();

                Logger.Value.Information("Service started.");
            });
        }

        protected override void OnStop()
        {
            try
            {
                Logger.Value.Information("Stopping service...");

                // If startup has not finished within 30 seconds the host is left running and only
                // a warning is logged; a faulted start task makes Wait throw, and the empty catch
                // swallows that.
                if (_startServiceTask.Wait(WaitServiceReadyTimeout))
                {
                    _serviceHost?.StopServices();
                    Logger.Value.Information("Service stopped.");
                }
                else
                {
                    Logger.Value.Warning("Unable to correctly stop service - service was not started in 30 seconds");
                }
            }
            catch { }
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            // Blocks this callback until verification is done, so the dispatcher is not resolved
            // before it.
            _assembliesVerificationTask.Wait();

            Logger.Value.Information("Session changed: {Reason}, Session {SessionId}", changeDescription.Reason, changeDescription.SessionId);

            _windowsUserSessionChangeDispatcher.Value.OnSessionChange(changeDescription.Reason, (uint)changeDescription.SessionId);

            base.OnSessionChange(changeDescription);
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            _assembliesVerificationTask.Wait();
            // The result of the wait is ignored, so after 30 seconds the event is handled even if
            // startup has not finished.
            _startServiceTask.Wait(WaitServiceReadyTimeout);

            // Only suspend and the three resume statuses reach the host; all others go straight to
            // the base handler.
            switch (powerStatus)
            {
                case PowerBroadcastStatus.Suspend:
                    _diContainer.Value.Resolve<ServiceHost>().SuspendServices();
                    break;
                case PowerBroadcastStatus.ResumeAutomatic:
                case PowerBroadcastStatus.ResumeCritical:
                case PowerBroadcastStatus.ResumeSuspend:
                    _diContainer.Value.Resolve<ServiceHost>().ResumeServices();
                    break;
            }

            return base.OnPowerEvent(powerStatus);
        }
    }
}
