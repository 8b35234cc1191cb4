using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory class for creating instances of the <see cref="IProductInformationApi"/> EP SDK API.
    /// </summary>
    internal sealed class EpSdkProductInformationApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkProductInformationApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates an instance of the Endpoint Protection Product Information API.
        /// </summary>
        /// <returns>An instance of <see cref="IProductInformationApi"/>.</returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        [ExportEx(typeof(IProductInformationApi))]
        [TrackDisposableTransient]
        public IProductInformationApi Create()
        {
            // The updater factory reads this through Lazy, so Load runs only when the toolkit path
            // is taken. Null throws.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.ProductInformationApi;
        }
    }
}
