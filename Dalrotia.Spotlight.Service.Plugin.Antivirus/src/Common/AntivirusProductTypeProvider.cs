/*
 * Builds the product type string from the main license's app id followed by avfull or avfree, and
 * writes it to the SDK configurator only when it differs from the current value. Start does
 * nothing when the SDK is not installed. Otherwise it tries once and, if that fails, retries on
 * each SDK Connected event until one attempt succeeds, then unsubscribes. Every license change
 * triggers another update, and a failure there is only logged.
 */
using System;
using DryIocAttributes;
using Serilog;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Licensing;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    ///     Manages the ProductType value of the endpoint protection SDK based on the current license
    /// </summary>
    [ExportEx(typeof(IManagedService))]
    internal sealed class AntivirusProductTypeProvider : IStartable, IManagedService
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;

        private readonly Lazy<ILicenseProvider> _licenseProvider;

        private readonly Lazy<ILicenseFeatureProvider> _licenseFeatureProvider;

        private readonly Lazy<IEpSdkConfiguratorApi> _epSdkConfiguratorApi;

        private readonly Lazy<IEpSdkApi> _epSdkApi;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusProductTypeProvider>(Component.Antivirus);

        public AntivirusProductTypeProvider(IEndpointProtectionInfo endpointProtectionInfo,
            Lazy<IEpSdkConfiguratorApi> epSdkConfiguratorApi, Lazy<ILicenseProvider> licenseProvider,
            Lazy<ILicenseFeatureProvider> licenseFeatureProvider, Lazy<IEpSdkApi> epSdkApi)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _licenseProvider = licenseProvider;
            _licenseFeatureProvider = licenseFeatureProvider;
            _epSdkConfiguratorApi = epSdkConfiguratorApi;
            _licenseProvider = licenseProvider;
            _licenseFeatureProvider = licenseFeatureProvider;
            _epSdkApi = epSdkApi;
        }

        public void Start()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
                return;

            // The Connected handler is attached only when the first attempt fails, so a successful
            // start never subscribes to it.
            if (!UpdateProductType())
            {
                _epSdkApi.Value.Connected += OnConnected;
            }

            // Subscribed whether or not the first attempt succeeded, so every later license change
            // is applied.
            _licenseProvider.Value.LicenseChanged += OnLicenseChangedNotification;
        }

        private void OnConnected(object sender, EventArgs e)
        {
            if (UpdateProductType())
            {
                _epSdkApi.Value.Connected -= OnConnected;
                return;
            }
            _logger.Error("Failed to set EPP ProductType.");
        }

        private void OnLicenseChangedNotification(object sender, EventArgs e)
        {
            UpdateProductType();
        }

        private bool UpdateProductType()
        {
            // A license without an App falls back to NoAppId, which gives NoAppId.avfree without
            // the FullAntivirus feature; with app id X and the feature, the result is X.avfull.
            var appId = _licenseProvider.Value.GetMainLicense().App?.Id ?? "NoAppId";
            var edition = _licenseFeatureProvider.Value.HasFeature(LicenseFeature.FullAntivirus) ? "avfull" : "avfree";
            var productType = appId + "." + edition;

            var configurator = _epSdkConfiguratorApi.Value;
            return configurator.GetProductType().Match(currentProductType =>
            {
                // An equal value counts as success without a write, so the information log appears
                // only for real changes.
                if (currentProductType == productType) return true;
                return configurator.SetProductType(productType).Match(success =>
                {
                    _logger.Information("EPP ProductType set to \"{ProductType}\"", productType);
                    return true;
                }, error =>
                {
                    error.Log(_logger, "Failed to set EPP ProductType.");
                    return false;
                });
            }, error =>
            {
                error.Log(_logger, "Cannot get current EPP ProductType.");
                return false;
            });
        }
    }
}
