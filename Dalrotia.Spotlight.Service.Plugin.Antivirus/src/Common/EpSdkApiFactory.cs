using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IEpSdkApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection API.
        /// </summary>
        /// <returns>An instance of <see cref="IEpSdkApi"/>.</returns>
        /// /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IEpSdkApi))]
        [TrackDisposableTransient]
        public IEpSdkApi Create()
        {
            // A fresh Load on each call. Null becomes InvalidOperationException instead of a null
            // API reaching consumers.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.Api;
        }
    }
}
