/*
 * Provides the SDK, engine and Vdf versions from the SDK's product information object, with each
 * read wrapped in IEpSdkApi.Invoke. The object is created lazily, so nothing is created until a
 * version property is first read. If creation fails, the Lazy caches null and every later read
 * throws NotConnectedException. A Connected handler then swaps in a new Lazy so the next read
 * tries again.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class ProductInformationApi : IProductInformationApi
    {
        public Result<Version, EpSdkError> SdkVersion => _epSdkApi.Invoke(() => ProductInformationInstance.EppVersion);
        public Result<Version, EpSdkError> EngineVersion => _epSdkApi.Invoke(() => ProductInformationInstance.EngineVersion);
        public Result<Version, EpSdkError> VdfVersion => _epSdkApi.Invoke(() => ProductInformationInstance.VdfVersion);

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// OnConnected replaces this field rather than resetting it. A Lazy that produced null
        /// keeps returning null, so the swap is the only way to retry.
        /// </summary>
        private Lazy<IProductInformation> _info;

        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductInformationApi>(Component.PluginPrimary);

        public ProductInformationApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _info = new Lazy<IProductInformation>(() => CreateProductInformationInstance().Match(
                productInformation => productInformation,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create ProductInformation instance.");
                    return null;
                }));
        }

        /// <summary>
        /// Only installs a new Lazy. Creation, and the unsubscribe on success, happen on the next
        /// version read, not when Connected fires.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _info = new Lazy<IProductInformation>(() => CreateProductInformationInstance().Match(
                productInformation =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return productInformation;
                },
                error =>
                {
                    _logger.Error("Failed to create ProductInformation instance");
                    return null;
                }));
        }

        private Result<IProductInformation, EpSdkError> CreateProductInformationInstance()
        {
            return _epSdkApi.Invoke<IProductInformation>(() => new ProductInformation((EppClient)_epSdkClient));
        }

        /// <summary>
        /// Reading Value the first time runs the factory, and with it a nested Invoke, inside the
        /// caller's own Invoke delegate.
        /// </summary>
        private IProductInformation ProductInformationInstance => _info.Value ?? throw new NotConnectedException();
    }
}
