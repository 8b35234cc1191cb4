using System;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IEpSdkConfiguratorApi"/> EP SDK Configurator API.
    /// </summary>
    internal sealed class EpSdkConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Configurator API.
        /// </summary>
        /// <returns>An instance of <see cref="IEpSdkConfiguratorApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IEpSdkConfiguratorApi))]
        [TrackDisposableTransient]
        public IEpSdkConfiguratorApi Create()
        {
            // Each resolution reloads the client. A null client ends resolution with
            // InvalidOperationException.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.ConfiguratorApi;
        }
    }
}
