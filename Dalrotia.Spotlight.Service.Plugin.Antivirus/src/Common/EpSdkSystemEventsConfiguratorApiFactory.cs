using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="ISystemEventsConfiguratorApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkSystemEventsConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkSystemEventsConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection System Events Configurator API.
        /// </summary>
        /// <returns>An instance of <see cref="ISystemEventsConfiguratorApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(ISystemEventsConfiguratorApi))]
        [TrackDisposableTransient]
        public ISystemEventsConfiguratorApi Create()
        {
            // Load runs each time this is resolved. A null client throws
            // InvalidOperationException.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.SystemEventsConfiguratorApi;
        }
    }
}
