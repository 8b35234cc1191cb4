/*
 * Runs a real-time kernel trace session for process start and stop events and republishes them as
 * ProcessStarted and ProcessStopped, with each record wrapped in ProcessTraceDataWrapper. Start
 * hands the session to a thread-pool thread, where Source.Process blocks while events are
 * dispatched. When Stop or Dispose disposes the session, that loop returns and SessionStopped is
 * raised. The session object lives in a field shared between the pool thread and callers of Stop
 * and Dispose.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Diagnostics.Tracing.Parsers;
using Microsoft.Diagnostics.Tracing.Session;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    [ExportEx(typeof(IKernelSessionWrapper))]
    internal sealed class KernelSessionWrapper : IKernelSessionWrapper
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<KernelSessionWrapper>();

        private readonly ITaskRunner _taskRunner;
        private TraceEventSession _kernelSession;

        public event Action<ProcessTraceDataWrapper> ProcessStarted;
        public event Action<ProcessTraceDataWrapper> ProcessStopped;
        public event Action SessionStopped;

        public KernelSessionWrapper(ITaskRunner taskRunner)
        {
            _taskRunner = taskRunner;
        }

        /// <summary>
        /// Starts a kernel session
        /// </summary>
        public void Start()
        {
            // The body runs on a pool thread because Source.Process does not return until the
            // session ends, so Start itself returns at once.
            _taskRunner.RunOnThreadPoolThread(() =>
            {
                try
                {
                    // Without elevation the method returns before any session exists, so
                    // SessionStopped is not raised and a listener that restarts on that event is
                    // not triggered.
                    if (TraceEventSession.IsElevated() == false)
                    {
                        _logger.Error("Kernel session required elevation");
                        return;
                    }

                    // The field is assigned inside the using so that Stop can reach the same
                    // session from another thread; the using disposes it once processing ends.
                    using (_kernelSession = new TraceEventSession(KernelTraceEventParser.KernelSessionName))
                    {
                        _kernelSession.EnableKernelProvider(KernelTraceEventParser.Keywords.Process);
                        _kernelSession.Source.Kernel.ProcessStart += ProcessStart;
                        _kernelSession.Source.Kernel.ProcessStop += ProcessStop;

                        _kernelSession.Source.Process();
                    }

                    // Raised on the pool thread both after a requested stop and after the session
                    // ends for any other reason; an exception in the block above skips it.
                    SessionStopped?.Invoke();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "KernelSession failed");
                }
            });
        }

        /// <summary>
        /// Stops a kernel session
        /// </summary>
        public void Stop()
        {
            try
            {
                // Any exception while detaching is logged as a warning, including one raised when
                // Start has not created a session yet, and disposal still runs.
                _kernelSession.Source.Kernel.ProcessStart -= ProcessStart;
                _kernelSession.Source.Kernel.ProcessStop -= ProcessStop;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Error removing event handlers from kernel session");
            }
            _kernelSession?.Dispose();
        }

        public void Dispose()
        {
            _kernelSession?.Dispose();
        }

        private void ProcessStart(Microsoft.Diagnostics.Tracing.Parsers.Kernel.ProcessTraceData data)
        {
            ProcessStarted?.Invoke(new ProcessTraceDataWrapper(data));
        }

        private void ProcessStop(Microsoft.Diagnostics.Tracing.Parsers.Kernel.ProcessTraceData data)
        {
            ProcessStopped?.Invoke(new ProcessTraceDataWrapper(data));
        }
    }
}
