using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IRealTimeProtectionConfiguratorApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkRtpConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkRtpConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Real Time Protection Configurator API.
        /// </summary>
        /// <returns>An instance of <see cref="IRealTimeProtectionConfiguratorApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IRealTimeProtectionConfiguratorApi))]
        [TrackDisposableTransient]
        public IRealTimeProtectionConfiguratorApi Create()
        {
            // A null client throws, so resolution fails instead of providing a null API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.RealTimeProtectionConfiguratorApi;
        }
    }
}
