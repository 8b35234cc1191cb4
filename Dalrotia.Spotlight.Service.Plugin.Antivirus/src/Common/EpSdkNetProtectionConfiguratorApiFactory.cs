using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="INetProtectionConfiguratorApi"/> EP SDK Configurator API.
    /// </summary>
    internal sealed class EpSdkNetProtectionConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkNetProtectionConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Net Configurator API.
        /// </summary>
        /// <returns>An instance of <see cref="INetProtectionConfiguratorApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(INetProtectionConfiguratorApi))]
        [TrackDisposableTransient]
        public INetProtectionConfiguratorApi Create()
        {
            // Load runs per resolution. A null client throws rather than yielding a null
            // configurator API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.NetProtectionConfiguratorApi;
        }
    }
}
