/*
 * Builds one user-activity event from every injected payload provider and sends it through the
 * base class. Each provider returns a section paired with its properties. Properties from
 * providers sharing a section are merged into one inner dictionary. Each section is then keyed by
 * its wire name, and the resulting nested dictionary goes to SendEvent.
 */
using System.Collections.Generic;
using System.Linq;
using DryIocAttributes;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    [ExportEx(typeof(IUserActivityProductEventSender))]
    internal sealed class UserActivityProductEventSender : ProductEventSenderBase, IUserActivityProductEventSender
    {
        private readonly IUserActivityPayloadProvider[] _payloadProviders;

        public UserActivityProductEventSender(
            IUserActivityProductEventFeature feature,
            INcpServiceHost ncpService,
            IUserActivityPayloadProvider[] payloadProviders) : base(feature, ncpService)
        {
            _payloadProviders = payloadProviders;
        }

        public void Send()
        {
            // With no providers the dictionary is empty, and SendEvent is still called with it.
            Dictionary<string, object> properties = GetPayloadProperties();
            SendEvent(properties);
        }

        private Dictionary<string, object> GetPayloadProperties()
        {
            // For example, two providers that both return Client with keys a and b give one entry
            // "client" whose value holds a and b together.
            return _payloadProviders
                .Select(p => p.GetProperties())
                .Aggregate(new Dictionary<PayloadSection, Dictionary<string, object>>(), (collection, sectionProperties) =>
                {
                    // A section's inner dictionary is created the first time that section appears,
                    // and is reused by later providers for the same section.
                    if (!collection.TryGetValue(sectionProperties.Item1, out Dictionary<string, object> payload))
                    {
                        payload = new Dictionary<string, object>();
                        collection.Add(sectionProperties.Item1, payload);
                    }

                    // Adding a key that another provider in the same section already supplied
                    // throws, and Update then logs the failure without sending.
                    payload.Add(sectionProperties.Item2);
                    return collection;
                })
                .ToDictionary(a => GetSectionString(a.Key), a => (object)a.Value);
        }

        /// <summary>
        /// Maps each section to the key used in the sent payload, so changing a string here changes
        /// the key the event is sent under.
        /// </summary>
        private static string GetSectionString(PayloadSection section)
        {
            switch (section)
            {
                case PayloadSection.Client:
                    return "client";
                case PayloadSection.Network:
                    return "network";
                case PayloadSection.Scan:
                    return "smart_scan_result";
                case PayloadSection.License:
                    return "license";
            }

            // A section with no wire name fails here rather than being sent under a made-up key.
            throw new KeyNotFoundException();
        }
    }
}
