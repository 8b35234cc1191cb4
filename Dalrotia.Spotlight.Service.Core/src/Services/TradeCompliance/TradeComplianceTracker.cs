/*
 * Sends one analytics event through the Mixpanel tracker each time a verifier reports an embargo,
 * tagging it with the verifier's name under the section property.
 */
using System.Collections.Generic;
using DryIocAttributes;

using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(ITradeComplianceTracker))]
    internal class TradeComplianceTracker : ITradeComplianceTracker
    {
        private readonly IMixpanelEventTracker _tracker;

        public TradeComplianceTracker(IMixpanelEventTracker tracker)
        {
            _tracker = tracker;
        }

        public void TrackNotCompliant(string verifierName)
        {
            _tracker.TrackEventAsync("Spotlight Embargo Block", new Dictionary<string, object>
            {
                ["section"] = verifierName
            });
        }
    }
}
