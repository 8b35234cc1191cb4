using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IRealTimeProtectionApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkRealTimeProtectionApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkRealTimeProtectionApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Real Time Protection API.
        /// </summary>
        /// <returns>An instance of <see cref="IRealTimeProtectionApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IRealTimeProtectionApi))]
        [TrackDisposableTransient]
        public IRealTimeProtectionApi Create()
        {
            // Load runs on each resolution. A null client throws InvalidOperationException.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.RealTimeProtectionApi;
        }
    }
}
