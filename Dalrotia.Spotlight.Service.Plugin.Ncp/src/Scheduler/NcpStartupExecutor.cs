/*
 * Defers a device-startup product event until the NCP configuration is reported valid and a fixed
 * delay has passed. Execute accepts only the single startup argument and queues the request; it
 * starts the one-shot timer only when the last configuration update reported a valid
 * configuration. Configuration updates also start or stop that same timer. When the timer fires,
 * the queue is drained and each request is sent as a CaptureProductEventCommand through the
 * callback thunk; requests that arrive while the configuration is invalid wait for a later valid
 * update.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler
{
    /// <summary>
    /// Constants shared by the startup task; EventTaskArgument is the only argument string the
    /// executor accepts.
    /// </summary>
    internal static class NcpStartupTaskDefaults
    {
        public static readonly Guid EventTaskId = new Guid("{B7F01C58-9B63-4434-8425-1676117E9D49}");
        public static readonly string EventTaskArgument = "DeviceStartupMessageEvent";
        public static readonly string EventTaskName = "NcpStartupTask";
    }

    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class NcpStartupExecutor : ISchedulerExecutor, IDisposable
    {        
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.NcpStartup];

        private readonly INcpCallbackThunk _callback;
        private readonly IDeviceStartupFeature _deviceStartupFeature;
        private readonly IConfigurationUpdateFeed _configUpdateFeed;
        /// <summary>
        /// The timer's Elapsed event is what drains the queue; this class disposes the timer in
        /// Dispose.
        /// </summary>
        private readonly IOneShotTimer _timer;
        private readonly IDisposable _configurationUpdateSubscription;

        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpStartupExecutor>(Component.NCP);

        /// <summary>
        /// Execute writes to this queue and the timer callback reads from it, possibly on another
        /// thread, hence a concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<(ExecuteMode, string)> _execArgs = new ConcurrentQueue<(ExecuteMode, string)>();
        /// <summary>
        /// Configuration updates write this flag and Execute reads it; volatile lets Execute see
        /// the latest value written from the feed callback. It starts false, so no timer starts
        /// before the first valid update.
        /// </summary>
        private volatile bool _validConfig;
        /// <summary>
        /// Example: a request queued at t = 0 s under a valid configuration is sent when the timer
        /// fires at about t = 60 s.
        /// </summary>
        private readonly TimeSpan _startupDelay = TimeSpan.FromSeconds(60);

        public NcpStartupExecutor(INcpCallbackThunk callback,
                                  IDeviceStartupFeature deviceStartupFeature,
                                  IConfigurationUpdateFeed configurationUpdateFeed,
                                  IOneShotTimer timer)
        {
            _callback = callback;
            _deviceStartupFeature = deviceStartupFeature;
            _configUpdateFeed = configurationUpdateFeed;

            _timer = timer;

            // The Elapsed handler is attached before subscribing to the feed, so a timer started
            // by an early configuration update already has its handler.
            _timer.Elapsed += OnTimerElapsed;
            _configurationUpdateSubscription = _configUpdateFeed.Subscribe(OnConfigurationUpdate);
        }

        public void Dispose()
        {
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Dispose();

            _configurationUpdateSubscription.Dispose();
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            if (_deviceStartupFeature.IsEnabled() && IsValidJob(mode, arguments))
            {
                return true;
            }

            // Both checks are evaluated a second time only to report which of them failed.
            _logger.Debug("NCP Startup Message - CanExecute = false.  DeviceFeature = {DeviceEnabled} ValidJob = {ValidJob}",
                          _deviceStartupFeature.IsEnabled(),
                          IsValidJob(mode, arguments));

            return false;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Only an exact, case-sensitive match of the startup argument is accepted; null or
            // empty arguments are rejected.
            return !string.IsNullOrEmpty(arguments) && arguments == NcpStartupTaskDefaults.EventTaskArgument;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            if (!CanExecute(mode, arguments))
            {
                _logger.Information("NCP Device startup Event Based Message is disabled");
                return false;
            }

            // The request is queued before the configuration check, so it is kept even when it
            // cannot run yet.
            _execArgs.Enqueue((mode, arguments));
            _logger.Debug("Executing startup task {Arguments}, config valid = {Valid}.  deferring", arguments, _validConfig);

            if (_validConfig)
            {
                // With an invalid configuration the request simply stays queued;
                // OnConfigurationUpdate starts the timer once a valid configuration arrives.
                _timer.Start(_startupDelay);
            }

            return true; // start up the schedule again
        }

        private void RunDeferredTasks()
        {
            _logger.Debug("{Function} : {Count} items in queue to execute", nameof(RunDeferredTasks), _execArgs.Count);

            // Each queued request is removed and sent once, so repeated Execute calls each produce
            // their own event.
            while (_execArgs.TryDequeue(out var executionArgs))
            {
                ExecuteInternal(executionArgs.Item1, executionArgs.Item2);
            }
        }

        private void ExecuteInternal(ExecuteMode mode, string arguments)
        {
            try
            {
                // The argument is checked again because only this one value maps to a command; any
                // other value is logged and dropped.
                if (arguments == NcpStartupTaskDefaults.EventTaskArgument)
                {
                    var productEventCommand = new CaptureProductEventCommand
                    {
                        EventName = _deviceStartupFeature.EventName
                    };
                    // The response and payload are only logged; nothing is retried or reported
                    // back to the scheduler.
                    MessageBase<Oxygen.Ncp.Rest.Models.ProductEventResponse> response =
                        _callback.SendCommand<Oxygen.Ncp.Rest.Models.ProductEventResponse>(productEventCommand);

                    _logger.Information("Startup Product Event - Result = {Result} response = {@ProductEventResponse}",
                                        response?.Result,
                                        response?.Payload);
                    return;
                }

                _logger.Warning("Unknown startup task arguments {Arguments}", arguments);
            }
            catch (Exception e)
            {
                // Exceptions are caught per request, so one failure does not stop RunDeferredTasks
                // from draining the rest.
                _logger.Error(e, "Failed to execute product event startup task: {Arguments}", arguments);
            }
        }

        private void OnConfigurationUpdate(bool isConfigValid)
        {
            _logger.Information("Configuration updated: Valid = {Valid}", isConfigValid);

            _validConfig = isConfigValid;

            if (_validConfig)
            {
                _timer.Start(_startupDelay);
            }
            else
            {
                // Stopping the timer on an invalid configuration keeps queued requests unsent
                // until a later valid update.
                _timer.Stop();
            }
        }

        private void OnTimerElapsed(object sender, EventArgs unused)
        {
            _logger.Information("{Function} : Running deferred tasks", nameof(OnTimerElapsed));
            RunDeferredTasks();
        }
    }
}
