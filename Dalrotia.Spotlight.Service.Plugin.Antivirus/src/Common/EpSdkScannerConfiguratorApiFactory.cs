using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IScannerConfiguratorApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkScannerConfiguratorApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkScannerConfiguratorApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Scanner Configurator API.
        /// </summary>
        /// <returns>An instance of <see cref="IScannerConfiguratorApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IScannerConfiguratorApi))]
        [TrackDisposableTransient]
        public IScannerConfiguratorApi Create()
        {
            // Load runs per resolution. A null client throws InvalidOperationException.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.ScannerConfiguratorApi;
        }
    }
}
