// Replaces the Dalrotia.Common.Mixpanel trackers. Analytics is not rebuilt: this plain stand-in takes the events the code sends (it logs them and sends nothing anywhere), keeps postponed events as files until they are taken, and reports each send as completed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Dalrotia.Common.Mixpanel.Logging;

namespace Dalrotia.Common.Mixpanel
{
    public interface IEventTracker : IDisposable
    {
        event EventHandler TrackingCompleted;

        bool EventTrackerEnabled { get; set; }

        void TrackAsync(string eventName, IDictionary<string, object> properties);

        void TrackAsync(string eventName, DateTime eventTimestamp, IDictionary<string, object> properties);

        /// <summary>Keeps the event in a file under the storage path to be sent later; returns that file.</summary>
        string Postpone(string eventName, IDictionary<string, object> properties);
    }

    public interface IUnsentEventsTracker : IDisposable
    {
        event EventHandler TrackingCompleted;

        bool EventTrackerEnabled { get; set; }

        /// <summary>Sends every postponed event kept under the storage path.</summary>
        void TrackUnsentEventsAsync(IDictionary<string, object> additionalProperties);

        void TrackUnsentEventsAsync(string file, IDictionary<string, object> additionalProperties);
    }

    public interface IMixpanelEventTrackerFactory
    {
        IEventTracker CreateTracker(string storagePath, string token, string distinctId, IDictionary<string, object> staticProperties, ILogger logger);

        IUnsentEventsTracker CreateUnsentEventsTracker(string storagePath, ILogger logger);
    }

    public class MixpanelEventTrackerFactory : IMixpanelEventTrackerFactory
    {
        public IEventTracker CreateTracker(string storagePath, string token, string distinctId, IDictionary<string, object> staticProperties, ILogger logger)
        {
            return new EventTracker(storagePath, distinctId, staticProperties, logger);
        }

        public IUnsentEventsTracker CreateUnsentEventsTracker(string storagePath, ILogger logger)
        {
            return new EventTracker(storagePath, null, null, logger);
        }
    }

    internal sealed class EventTracker : IEventTracker, IUnsentEventsTracker
    {
        private const string PostponedExtension = ".event";
        private readonly string _storagePath;
        private readonly string _distinctId;
        private readonly IDictionary<string, object> _staticProperties;
        private readonly ILogger _logger;
        private readonly JavaScriptSerializer _serializer = new JavaScriptSerializer();

        public EventTracker(string storagePath, string distinctId, IDictionary<string, object> staticProperties, ILogger logger)
        {
            _storagePath = storagePath;
            _distinctId = distinctId;
            _staticProperties = staticProperties ?? new Dictionary<string, object>();
            _logger = logger;
        }

        public event EventHandler TrackingCompleted;

        public bool EventTrackerEnabled { get; set; }

        public void TrackAsync(string eventName, IDictionary<string, object> properties)
        {
            TrackAsync(eventName, DateTime.UtcNow, properties);
        }

        public void TrackAsync(string eventName, DateTime eventTimestamp, IDictionary<string, object> properties)
        {
            Complete(() => Take(Event(eventName, eventTimestamp, properties)));
        }

        public string Postpone(string eventName, IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(_storagePath);
            var file = Path.Combine(_storagePath, Guid.NewGuid() + PostponedExtension);
            File.WriteAllText(file, _serializer.Serialize(Event(eventName, DateTime.UtcNow, properties)));
            return file;
        }

        public void TrackUnsentEventsAsync(IDictionary<string, object> additionalProperties)
        {
            Complete(() =>
            {
                if (Directory.Exists(_storagePath))
                {
                    foreach (var file in Directory.GetFiles(_storagePath, "*" + PostponedExtension))
                    {
                        TakeFile(file, additionalProperties);
                    }
                }
            });
        }

        public void TrackUnsentEventsAsync(string file, IDictionary<string, object> additionalProperties)
        {
            Complete(() => TakeFile(file, additionalProperties));
        }

        public void Dispose()
        {
        }

        private Dictionary<string, object> Event(string eventName, DateTime timestamp, IDictionary<string, object> properties)
        {
            var all = _staticProperties.Concat(properties ?? new Dictionary<string, object>())
                .GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.Last().Value);
            all["distinct_id"] = _distinctId;
            all["time"] = timestamp.ToString("o");
            return new Dictionary<string, object> { ["event"] = eventName, ["properties"] = all };
        }

        private void TakeFile(string file, IDictionary<string, object> additionalProperties)
        {
            if (!EventTrackerEnabled)
            {
                return;
            }

            var stored = _serializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
            var properties = (Dictionary<string, object>)stored["properties"];
            foreach (var property in additionalProperties ?? new Dictionary<string, object>())
            {
                properties[property.Key] = property.Value;
            }

            Take(stored);
            File.Delete(file);
        }

        /// <summary>Events are taken only while the tracker is enabled; postponed ones stay in their files until then.</summary>
        private void Take(Dictionary<string, object> analyticsEvent)
        {
            if (EventTrackerEnabled)
            {
                _logger.Debug("Analytics event taken: {0}", _serializer.Serialize(analyticsEvent));
            }
        }

        private void Complete(Action send)
        {
            Task.Run(() =>
            {
                try
                {
                    send();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
                {
                    _logger.Error(e, "Failed to take analytics events");
                }

                TrackingCompleted?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
