using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IQuarantineApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkQuarantineApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkQuarantineApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Quarantine API.
        /// </summary>
        /// <returns>An instance of <see cref="IQuarantineApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IQuarantineApi))]
        [TrackDisposableTransient]
        public IQuarantineApi Create()
        {
            // The quarantine factory reads this lazily, so Load runs only when the toolkit is
            // installed. A null client throws.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.QuarantineApi;
        }
    }
}
