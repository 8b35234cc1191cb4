using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="ISystemEventsApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkSystemEventsApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkSystemEventsApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection System Events API.
        /// </summary>
        /// <returns>An instance of <see cref="ISystemEventsApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(ISystemEventsApi))]
        [TrackDisposableTransient]
        public ISystemEventsApi Create()
        {
            // A null client throws, so consumers never receive a null events API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.SystemEventsApi;
        }
    }
}
