using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="INetProtectionApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkNetProtectionApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkNetProtectionApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Net API.
        /// </summary>
        /// <returns>An instance of <see cref="INetProtectionApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(INetProtectionApi))]
        [TrackDisposableTransient]
        public INetProtectionApi Create()
        {
            // Every resolution calls Load again. A null client is reported as
            // InvalidOperationException.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.NetProtectionApi;
        }
    }
}
