using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IEpSdkClient"/> EP SDK client.
    /// </summary>
    internal sealed class EpSdkClientFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkClientFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection SDK client.
        /// </summary>
        /// <returns>An instance of <see cref="IEpSdkClient"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IEpSdkClient))]
        [TrackDisposableTransient]
        public IEpSdkClient Create()
        {
            // Load may return null. That is turned into an exception so that no null client is
            // ever registered.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.Client;
        }
    }
}
