/*
 * Exposes process creation and exit events backed by IKernelSessionWrapper. It starts the kernel
 * session when a listener subscribes and stops it when neither event has listeners left. Subscribe
 * and unsubscribe run under one lock that also guards the start and stop decisions. Wrapper
 * callbacks pass through ShouldSkip before the unwrapped ProcessTraceData is forwarded. When the
 * session ends while monitoring is still wanted, SessionStopped restarts it a bounded number of
 * times.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Diagnostics.Tracing.Parsers.Kernel;
using Serilog;
using System;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    [ExportEx(typeof(IProcessMonitor))]
    internal sealed class ProcessMonitor : IProcessMonitor
    {
        /// <summary>
        /// PID 0 and PID 4 are the well-known Windows ids of the idle process and the System
        /// process; ShouldSkip drops events for both.
        /// </summary>
        private const uint SystemIdleProcess = 0;
        private const uint SystemProcess = 4;
        /// <summary>
        /// Restarts allowed after unexpected session ends; the counter goes back to zero on every
        /// StartMonitoring.
        /// </summary>
        private const uint _maxRetries = 3;

        // Event States
        private enum ProcessState
        {
            Created,
            Exited,
        }

        private readonly object _eventHandlerLock = new object();

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProcessMonitor>();
        private readonly IKernelSessionWrapper _kernelSessionWrapper;
        /// <summary>
        /// True from StartMonitoring until StopMonitoring; SessionStopped reads it to tell a
        /// requested stop from an unexpected one.
        /// </summary>
        private bool _isRunning;
        private uint _retryCount;

        private EventHandler<ProcessTraceData> _processCreationEvent;
        private EventHandler<ProcessTraceData> _processExitEvent;

        /// <summary>
        /// Event raised when a process is created
        /// </summary>
        public event EventHandler<ProcessTraceData> ProcessCreationEvent
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _processCreationEvent += value;
                    _logger.Debug("ProcessCreationEvent listener added");
                    // Start does nothing while monitoring already runs, so only the first
                    // subscription to either event launches the session.
                    Start();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _processCreationEvent -= value;
                    _logger.Debug("ProcessCreationEvent listener removed");
                    // The session stops only when neither event has a handler left, so dropping
                    // the last creation listener keeps it alive while exit listeners remain.
                    StopOnNoListeners();
                }
            }
        }

        /// <summary>
        /// Event raised when a process is exited
        /// </summary>
        public event EventHandler<ProcessTraceData> ProcessExitEvent
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _processExitEvent += value;
                    _logger.Debug("ProcessExitEvent listener added");
                    Start();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _processExitEvent -= value;
                    _logger.Debug("ProcessExitEvent listener removed");
                    StopOnNoListeners();
                }
            }
        }

        public ProcessMonitor(IKernelSessionWrapper kernelSessionWrapper)
        {
            _kernelSessionWrapper = kernelSessionWrapper;
            _kernelSessionWrapper.ProcessStarted += ProcessStarted;
            _kernelSessionWrapper.ProcessStopped += ProcessStopped;
            _kernelSessionWrapper.SessionStopped += SessionStopped;
            _logger.Verbose("Process monitor initialized");
        }

        /// <summary>
        /// Called on the wrapper's pool thread after Source.Process returns. With _maxRetries of 3,
        /// counts 0, 1 and 2 each restart the session, so the fourth unexpected end in one
        /// monitoring run only logs an error and the session is not restarted. The logged count is
        /// the value before the increment.
        /// </summary>
        private void SessionStopped()
        {
            if (_isRunning)
            {
                if (_retryCount < _maxRetries)
                {
                    _logger.Warning("Process monitoring stopped unexpectedly, restarting (retries {Retries})", _retryCount);
                    _kernelSessionWrapper.Start();
                    _retryCount++;
                }
                else
                {
                    _logger.Error("Process monitoring stopped unexpectedly too often (retries {Retries})", _retryCount);
                }
            }
            else
            {
                _logger.Verbose("Process monitoring stopped");
            }
        }

        /// <summary>
        /// Starts the process monitor based on listener conditions
        /// </summary>
        private void Start()
        {
            if (!_isRunning)
            {
                StartMonitoring();
            }
        }

        /// <summary>
        /// Stops the process monitor based on listener conditions
        /// </summary>
        private void StopOnNoListeners()
        {
            // GetInvocationList gives one entry per subscribed handler; a null delegate means no
            // handlers and counts as 0.
            var creationListenerCount = _processCreationEvent?.GetInvocationList().Length ?? 0;
            var exitListenerCount = _processExitEvent?.GetInvocationList().Length ?? 0;

            _logger.Verbose("Creation Listeners: {Count1} and Exit Listeners: {Count2}", creationListenerCount, exitListenerCount);

            if (creationListenerCount == 0 && exitListenerCount == 0 && _isRunning)
            {
                StopMonitoring();
            }
        }

        /// <summary>
        /// Function that checks whether the given process should be skipped.
        /// If the ParentProcessID of a created process is 0, then the parent process is unknown(or zero).
        /// </summary>
        private static bool ShouldSkip(ProcessTraceDataWrapper processInfo, ProcessState processState)
        {
            // TraceEvent reports ids as int; the casts to uint feed the uint comparisons below.
            if (IsUnwantedSystemProcess((uint)processInfo.ProcessID))
            {
                return true;
            }

            if (IsOrphanProcessCreated((uint)processInfo.ParentID, processState))
            {
                return true;
            }

            return false;
        }

        private static bool IsUnwantedSystemProcess(uint processId)
        {
            return processId == SystemIdleProcess || processId == SystemProcess;
        }

        /// <summary>
        /// Only creation events are filtered this way: a process exit whose parent id is 0 is still
        /// forwarded.
        /// </summary>
        private static bool IsOrphanProcessCreated(uint parentProcessId, ProcessState processState)
        {
            return processState == ProcessState.Created && parentProcessId == 0;
        }

        /// <summary>
        /// Run monitoring process
        /// </summary>
        private void StartMonitoring()
        {
            _logger.Verbose("Starting process monitor");
            _isRunning = true;
            _retryCount = 0;
            // The flags are set before the wrapper starts so that a SessionStopped arriving early
            // already sees monitoring as wanted.
            _kernelSessionWrapper.Start();
        }

        /// <summary>
        /// Stops the monitoring process
        /// </summary>
        private void StopMonitoring()
        {
            _logger.Verbose("Stopping process monitor");
            // Cleared before Stop so that the SessionStopped raised by disposing the session is
            // logged as a normal stop instead of triggering a restart.
            _isRunning = false;
            _kernelSessionWrapper.Stop();
        }

        private void ProcessStarted(ProcessTraceDataWrapper data)
        {
            _logger.Verbose("Process started {Name}", data.Data?.ImageFileName);
            if (!ShouldSkip(data, ProcessState.Created))
            {
                // Listeners get the raw TraceEvent object rather than the wrapper. TraceEvent
                // reuses such objects between callbacks, so a listener that keeps one past its
                // call needs to clone it.
                _processCreationEvent?.Invoke(this, data.Data);
            }
        }

        private void ProcessStopped(ProcessTraceDataWrapper data)
        {
            _logger.Verbose("Process stopped {Name}", data.Data?.ImageFileName);
            if (!ShouldSkip(data, ProcessState.Exited))
            {
                _processExitEvent?.Invoke(this, data.Data);
            }
        }
    }
}
