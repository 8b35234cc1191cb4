/*
 * Wraps a library event tracker so that each event is sent on a thread-pool thread. Static
 * properties are gathered once at construction and handed to the library tracker, while dynamic
 * properties are gathered separately for every event inside its background task. An interlocked
 * count of in-flight sends lets Dispose wait briefly for them before it disposes the library
 * tracker. The library's completion event is re-raised as this tracker's own. PostponeEvent skips
 * both the thread pool and the dynamic properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Common.Mixpanel;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Telemetry.Mixpanel
{
    public interface IMixpanelEventTracker : IDisposable
    {
        event EventHandler TrackingCompleted;
        void TrackEventAsync(string eventName, IReadOnlyDictionary<string, object> additionalProperties = null);
        void TrackEventAsync(string eventName, DateTime eventTimestamp, IReadOnlyDictionary<string, object> additionalProperties = null);
        string PostponeEvent(string eventName, IReadOnlyDictionary<string, object> additionalProperties = null);
    }

    /// <summary>
    /// Registers the library's tracker factory with the container under its own interface. It adds
    /// no members to the base class.
    /// </summary>
    [ExportEx(typeof(Dalrotia.Common.Mixpanel.IMixpanelEventTrackerFactory))]
    internal sealed class MixpanelEventTrackerFactory : Dalrotia.Common.Mixpanel.MixpanelEventTrackerFactory
    {
    }

    internal sealed class MixpanelEventTracker : IMixpanelEventTracker
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IPropertiesContributor<IDynamicPropertiesProvider> _propertiesContributor;
        private readonly IConditionAwaiter _conditionAwaiter;
        private readonly IEventTracker _eventTracker;
        /// <summary>
        /// Number of sends queued but not yet finished. It is changed only through Interlocked and
        /// is polled by the wait in Dispose.
        /// </summary>
        private int _unfinishedTasksCount;
        /// <summary>
        /// 0 while live and 1 after Dispose. It is an int so that Interlocked.Exchange can flip it
        /// atomically.
        /// </summary>
        private int _isDisposed;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MixpanelEventTracker>(Component.Telemetry);

        public MixpanelEventTracker(
            IPropertiesContributor<IStaticPropertiesProvider> staticPropertiesContributor,
            IPropertiesContributor<IDynamicPropertiesProvider> dynamicPropertiesContributor,
            ITaskRunner taskRunner,
            IConfiguration configuration,
            Dalrotia.Common.Mixpanel.IMixpanelEventTrackerFactory mixpanelEventTrackerFactory,
            IConditionAwaiter conditionAwaiter)
        {
            _taskRunner = taskRunner;
            _propertiesContributor = dynamicPropertiesContributor;
            _conditionAwaiter = conditionAwaiter;

            // These properties are gathered only once, here, and passed to the library tracker.
            // Per-event properties are added later in the background task.
            var staticProperties = new Dictionary<string, object>();
            staticPropertiesContributor.Contribute(staticProperties);
            _eventTracker = mixpanelEventTrackerFactory.CreateTracker(
                configuration.StoragePath,
                configuration.TrackingToken,
                configuration.DistinctId,
                staticProperties,
                new MixpanelLoggerAdapter(_logger));
            // Forwards the library tracker's completion event to subscribers of TrackingCompleted,
            // with this wrapper as the sender.
            _eventTracker.TrackingCompleted += OnTrackingCompleted;
            _eventTracker.EventTrackerEnabled = true;
        }

        public event EventHandler TrackingCompleted;

        public void TrackEventAsync(string eventName, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            TrackEventAsync(properties => _eventTracker.TrackAsync(eventName, properties), eventName, additionalProperties);
        }

        public void TrackEventAsync(string eventName, DateTime eventTimestamp, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            TrackEventAsync(properties => _eventTracker.TrackAsync(eventName, eventTimestamp, properties), eventName, additionalProperties);
        }

        public string PostponeEvent(string eventName, IReadOnlyDictionary<string, object> additionalProperties = null)
        {
            // Passes a mutable copy of the caller's properties, or null when none were given.
            // Dynamic properties are not added on this path.
            return _eventTracker.Postpone(eventName, additionalProperties?.ToDictionary());
        }

        public void Dispose()
        {
            // Exchange returns the previous value, so only the first call gets past this check,
            // even when calls overlap.
            if (Interlocked.Exchange(ref _isDisposed, 1) == 1)
            {
                return;
            }

            // Polls every 100 ms until the in-flight count reaches 0, for at most 2 seconds. The
            // library tracker is disposed afterwards whether or not the count reached 0.
            _conditionAwaiter.Await(() => _unfinishedTasksCount == 0, TimeSpan.FromSeconds(2), TimeSpan.FromMilliseconds(100), default);
            _eventTracker.Dispose();
            _eventTracker.TrackingCompleted -= OnTrackingCompleted;
        }

        private void TrackEventAsync(Action<IDictionary<string, object>> trackingAction, string eventName, IReadOnlyDictionary<string, object> additionalProperties)
        {
            // Refuses new events once Dispose has started instead of queuing work for a disposed
            // tracker.
            if (_isDisposed == 1)
            {
                throw new ObjectDisposedException("Cannot track events: Mixpanel event tracker is disposed");
            }
            // The count goes up before the task is queued, so Dispose also waits for a task that
            // has not started running yet.
            Interlocked.Increment(ref _unfinishedTasksCount);
            // A random number that only ties together the log lines of one send. It is not
            // guaranteed to be unique.
            var sendTaskId = new Random().Next();
            _logger.Verbose("TrackEventAsync[{SendTaskId}] starting to send async Mixpanel event {EventName}", sendTaskId, eventName);
            _taskRunner.StartOnThreadPoolThread(
                () =>
                {
                    // Copies the caller's properties so that adding dynamic properties never
                    // changes the caller's dictionary; null gives an empty dictionary. A dynamic
                    // property whose key the caller already used overwrites the caller's value.
                    var requestProperties = additionalProperties?.ToDictionary(tuple => tuple.Key, tuple => tuple.Value) 
                        ?? new Dictionary<string, object>();
                    _propertiesContributor.Contribute(requestProperties);

                    _logger.Verbose("TrackEventAsync[{SendTaskId}] done adding properties to event {EventName}", sendTaskId, eventName);

                    // Send failures are logged and swallowed so that execution still reaches the
                    // decrement below.
                    try
                    {
                        trackingAction(requestProperties);
                        _logger.Debug("TrackEventAsync[{SendTaskId}] Event {EventName} successfully sent", sendTaskId, eventName);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error(exception, "Error sending Mixpanel event {EventName}", eventName);
                    }

                    // Runs after both success and failure, so a failed send still counts as
                    // finished in the wait in Dispose.
                    Interlocked.Decrement(ref _unfinishedTasksCount);
                });
        }

        private void OnTrackingCompleted(object sender, EventArgs args)
        {
            TrackingCompleted?.Invoke(this, args);
        }
    }
}
