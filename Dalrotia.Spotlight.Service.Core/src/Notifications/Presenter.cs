/*
 * Keeps a messaging UI process running in the active user session whenever the notification center
 * reports a change. If no tracked process exists, or the tracked one has exited, it kills every
 * process with the UI file name and starts a new one. It then watches that process and, when it
 * exits, clears the reference and emits on ClosedFeed. The update handler and the exit handler
 * share one lock around the tracked process.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(IManagedService))]
    [ExportEx(typeof(IPresenterStateService))]
    public sealed class Presenter : IManagedService, IPresenterStateService, IDisposable
    {
        private readonly IImpersonate _impersonate;
        private readonly IProcessAccess _processAccess;
        private readonly INotificationCenter _notificationCenter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<Presenter>();
        private readonly object _messagingAppProcessLock = new object();
        /// <summary>
        /// Emits one Unit per observed exit of the tracked process and is disposed in Dispose.
        /// </summary>
        private readonly Subject<Unit> _closeFeed = new Subject<Unit>();

        private IProcess _messagingAppProcess;

        public IObservable<Unit> ClosedFeed => _closeFeed;

        public Presenter(INotificationCenter notificationCenter, IImpersonate impersonate, IProcessAccess processAccess)
        {
            _impersonate = impersonate;
            _processAccess = processAccess;
            _notificationCenter = notificationCenter;
            _notificationCenter.Updated += OnNotificationCenterUpdated;
        }

        public void Dispose()
        {
            _closeFeed.Dispose();
        }

        private void OnNotificationCenterUpdated(object sender, NotificationUpdateEventArgs e)
        {
            _logger.Information("Notification center update.");

            lock (_messagingAppProcessLock)
            {
                // While the tracked process is alive, updates do not start anything new.
                if (_messagingAppProcess == null || _messagingAppProcess.HasExited)
                {
                    // Killing first clears stray instances, so only the newly started process
                    // remains under that file name.
                    KillMessagingApps();
                    StartMessagingApp();
                }
                else
                {
                    _logger.Information("Messaging app process {Pid} is still running.", _messagingAppProcess.Id);
                }
            }
        }

        private void KillMessagingApps()
        {
            foreach (var messagingApp in _processAccess.GetProcesses(ProductDefinitions.MessagingUiFileName))
            {
                messagingApp.Kill();
            }
        }

        private void StartMessagingApp()
        {
            try
            {
                var pid = _impersonate.StartInActiveSession(GetMessagingAppPath(), string.Empty);
                // On a failed start the field keeps its old value, so the next update tries again.
                if (pid <= 0)
                {
                    _logger.Error("Unable to start the messaging app process in user session.");
                    return;
                }

                _logger.Information("Messaging app process {Pid} started", pid);
                _messagingAppProcess = _processAccess.GetProcessById(pid);
                // Events are enabled and Exited is attached before the process is considered
                // tracked.
                _messagingAppProcess.EnableRaisingEvents = true;
                _messagingAppProcess.Exited += PresenterProcessExited;
                _ = _messagingAppProcess.HasExited;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Unable to start or attach to the messaging app process.");
            }
        }

        private void PresenterProcessExited(object sender, EventArgs e)
        {
            lock (_messagingAppProcessLock)
            {
                // Returns without emitting when there is nothing tracked to clear.
                if (_messagingAppProcess == null)
                    return;
                _logger.Information("Messaging app process {Pid} exited", _messagingAppProcess.Id);
                _messagingAppProcess.Exited -= PresenterProcessExited;
                _messagingAppProcess = null;
            }

            // Emitted outside the lock, so subscribers run without holding it.
            _closeFeed.OnNext(Unit.Default);
        }

        private static string GetMessagingAppPath()
        {
            // The UI executable is expected in the service's own base directory.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                ProductDefinitions.MessagingUiFileName);
        }
    }
}
