/*
 * Builds the telemetry receive endpoint. A registry value picks the test or production host, and
 * Endpoint appends the event type as the last path segment.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.Burger
{
    [ExportEx(typeof(IConfiguration))]
    internal class Configuration : IConfiguration
    {
        private readonly IRegistry _registry;

        public Configuration(IRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// A new endpoint is built on each access, so a registry change is picked up on the next
        /// send.
        /// </summary>
        public IEndpoint BaseEndpoint => new Endpoint(new Uri(Host, "v4/receive/json/"));

        private Uri Host
        {
            get
            {
                // Only an exact, case-sensitive "DEV" selects the test host; a missing value reads
                // as empty and selects production.
                return _registry.GetStringValue(ProductDefinitions.CommonRegKey, "trackingProject", string.Empty, false) == "DEV" ?
                    new Uri("https://analytics-test.example") :
                    new Uri("https://analytics.example");
            }
        }
    }

    internal class Endpoint : IEndpoint
    {
        private readonly Uri _baseUrl;

        public Endpoint(Uri baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// The base ends in a slash, so relative resolution appends rather than replaces the last
        /// segment: type 166 gives .../v4/receive/json/166.
        /// </summary>
        public Uri Create(int eventType)
            => new Uri(_baseUrl, eventType.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
