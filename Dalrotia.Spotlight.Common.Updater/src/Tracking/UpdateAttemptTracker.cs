/*
 * Collects extra properties for one update attempt and sends them, together with the component ID
 * and result, as one attempt event. Track sends a copy of the collected properties and then clears
 * them, so properties added via AddAttemptInformation belong only to the next Track call.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Updater.Tracking
{
    [ExportEx(typeof(IUpdateAttemptTracker))]
    internal sealed class UpdateAttemptTracker : IUpdateAttemptTracker
    {
        private readonly IMixpanelEventTracker _mixpanelEventTracker;

        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public UpdateAttemptTracker(IMixpanelEventTracker mixpanelEventTracker)
        {
            _mixpanelEventTracker = mixpanelEventTracker;
        }

        public void Track(string componentId, ExitCode result)
        {
            _properties["Component ID"] = componentId;
            _properties["Result"] = result;

            // A copy is sent so that clearing the shared dictionary right after cannot affect the
            // asynchronous send.
            _mixpanelEventTracker.TrackEventAsync("Spotlight Update Attempt", new Dictionary<string, object>(_properties));
            _properties.Clear();
        }

        public void AddAttemptInformation(string name, string information)
        {
            // Add throws if the same name is added twice before Track; a property named "Component
            // ID" or "Result" is overwritten by Track.
            _properties.Add(name, information);
        }
    }
}
