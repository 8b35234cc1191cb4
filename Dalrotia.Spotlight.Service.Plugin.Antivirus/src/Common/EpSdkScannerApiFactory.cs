using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Factory interface for EP SDK Scanner API
    /// </summary>
    public interface IEpSdkScannerApiFactory
    {
        /// <summary>
        /// Resolves IScannerApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved IScannerApi</returns>
        IScannerApi Create();
    }

    /// <summary>
    /// Resolve IScannerApi from EP SDK
    /// </summary>
    [ExportEx(typeof(IEpSdkScannerApiFactory))]
    internal sealed class EpSdkScannerApiFactory : IEpSdkScannerApiFactory
    {
        private readonly IEpSdkLoader _epSdkLoader;

        public EpSdkScannerApiFactory(IEpSdkLoader epSdkLoader)
        {
            _epSdkLoader = epSdkLoader;
        }

        /// <summary>
        /// Creates IScannerApi from EP SDK client.
        /// </summary>
        /// <returns>Resolved instance of <see cref="IScannerApi"/></returns>
        /// <exception cref="InvalidOperationException">Thrown when EP SDK client is null.</exception>
        public IScannerApi Create()
        {
            // Load runs on every Create call. A null result throws instead of returning a null
            // scanner API.
            var epSdkClient = _epSdkLoader.Load();
            if (epSdkClient == null)
            {
                throw new InvalidOperationException("Failed to load Endpoint Protection SDK client.");
            }

            return epSdkClient.ScannerApi;
        }
    }
}
