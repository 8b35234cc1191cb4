/*
 * Fans Windows session-change notifications out to every registered handler, lowest Priority
 * first, on a pool thread so the caller returns right away. As an async-startable managed service,
 * it also waits a delay after start and then raises a synthetic logon for the already-active
 * session. That happens only when no real logon has been seen, the machine booted recently and the
 * installation is old enough. The _logonEventTriggered flag links the notification path and the
 * startup path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIoc;
using DryIocAttributes;
using Serilog;
using LoggerFactory = Dalrotia.Spotlight.Common.Utils.Logging.LoggerFactory;

namespace Dalrotia.Spotlight.Service
{
    [ExportEx(typeof(IWindowsUserSessionChangeDispatcher))]
    [ExportEx(typeof(IManagedService))]
    public class WindowsUserSessionChangeDispatcher : IWindowsUserSessionChangeDispatcher, IAsyncStartable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WindowsUserSessionChangeDispatcher>(Component.Service);
        private readonly IEnumerable<ISessionChangedHandler> _sessionChangedHandlers;
        private readonly IImpersonate _impersonate;
        private readonly IWindowsInfo _windowsInfo;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Set by any real or synthetic logon notification; once it is true, the startup check
        /// raises no synthetic logon.
        /// </summary>
        private bool _logonEventTriggered;

        /// <summary>
        /// Defaults: wait 30 s after start, count uptime up to 5 min as a fresh boot, and require
        /// at least 20 min since installation.
        /// </summary>
        public TimeSpan LogonAfterStartDelay { get; set; } = TimeSpan.FromSeconds(30);
        public TimeSpan ConsideredBootTime { get; set; } = TimeSpan.FromMinutes(5);
        public TimeSpan ConsideredInstallTime { get; set; } = TimeSpan.FromMinutes(20);

        public WindowsUserSessionChangeDispatcher(
            IEnumerable<ISessionChangedHandler> sessionChangedHandlers,
            IImpersonate impersonate,
            IWindowsInfo windowsInfo,
            ISpotlightInstallationDate spotlightInstallationDate,
            ITaskRunner taskRunner
        )
        {
            // Sorted once and copied into a list, so every dispatch uses the same ascending
            // Priority order.
            _sessionChangedHandlers = sessionChangedHandlers.OrderBy(h => h.Priority).ToList();
            _impersonate = impersonate;
            _windowsInfo = windowsInfo;
            _spotlightInstallationDate = spotlightInstallationDate;
            _taskRunner = taskRunner;
        }

        public void OnSessionChange(SessionChangeReason reason, uint sessionId)
        {
            if (_impersonate == null || _sessionChangedHandlers == null)
            {
                return;
            }

            if (reason == SessionChangeReason.SessionLogon)
            {
                _logonEventTriggered = true;
            }

            // Handlers run one after another on a single pool thread. Each has its own try, so a
            // throwing handler is logged and the next one still runs.
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                var handlers = _sessionChangedHandlers;
                foreach (var handler in handlers)
                {
                    try
                    {
                        handler.HandleSessionChange(reason, sessionId);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Failed to handle session change.");
                    }
                }
            });
        }

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            await _taskRunner.Delay(LogonAfterStartDelay, cancellationToken);
            // The 'WM_WTSSESSION_CHANGE' message with 'WTS_SESSION_LOGON' is not sent for a user who was already logged on when the service started.
            // This is a workaround for that.
            TriggerLogonEventForExistingSession();
        }

        private void TriggerLogonEventForExistingSession()
        {
            // The flag is read after the delay, so a real logon during the wait suppresses the
            // synthetic one. Example: with uptime 3 min and installation 2 days ago, the active
            // session gets a synthetic logon. With uptime 1 h, installation 10 min ago, no active
            // session or no known elapsed time, nothing happens.
            _impersonate.GetActiveSessionId()
                .Where(sessionId => !_logonEventTriggered && _windowsInfo.Uptime <= ConsideredBootTime)
                .MatchSome(sessionId =>
                {
                    _spotlightInstallationDate.ElapsedTime
                        .Where(x => x >= ConsideredInstallTime)
                        .MatchSome(_ => OnSessionChange(SessionChangeReason.SessionLogon, sessionId));
                });
        }
    }
}
