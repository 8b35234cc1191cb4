using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IAmsiApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkAmsiApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkAmsiApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection AMSI API.
        /// </summary>
        /// <returns>An instance of <see cref="IAmsiApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IAmsiApi))]
        [TrackDisposableTransient]
        public IAmsiApi Create()
        {
            // Load is called on every Create; null is treated as the toolkit client being
            // unavailable.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.AmsiApi;
        }
    }
}
