using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IUpdaterApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkUpdaterApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkUpdaterApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Updater API.
        /// </summary>
        /// <returns>An instance of <see cref="IUpdaterApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IUpdaterApi))]
        [TrackDisposableTransient]
        public IUpdaterApi Create()
        {
            // The updater factory resolves this lazily, only on the toolkit path. A null client
            // throws.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.UpdaterApi;
        }
    }
}
