/*
 * Exposes the versions of the SDK, its engine and its VDF, each returned as a Result from
 * _epSdkApi.Invoke. Every read goes through ProductInformationInstance, which pulls one shared
 * IProductInformation from a Lazy. That Lazy's factory builds the instance over the lazily
 * resolved SDK client. A failed build is logged and raised as NotConnectedException inside the
 * read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IProductInformationApi))]
    internal class ProductInformationApi : IProductInformationApi
    {
        private readonly IEpSdkApi                    _epSdkApi;
        private readonly Lazy<IProductInformation?>   _info;
        private readonly Lazy<IEpSdkClient>           _epSdkClient;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductInformationApi>(Component.ThreatProtection);

        public ProductInformationApi(IEpSdkApi epSdkApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;

            // Lazy caches only a successful outcome: when creation fails, the read reports not
            // connected and the next read tries to create the instance again.
            _info = new Lazy<IProductInformation?>(() => CreateProductInformationInstance().Match(instance => instance, error =>
            {
                // The error is logged once per failed attempt, while the read that triggered it
                // sees only NotConnectedException.
                error.Log(_logger, $"Failed to create ProductInformation instance.");
                return null;
            }) ?? throw new NotConnectedException(), LazyThreadSafetyMode.PublicationOnly);
        }

        /// <summary>
        ///     Dalrotia.EndpointProtection.dll version.
        /// </summary>
        public Result<Version, EpSdkError> SdkVersion => _epSdkApi.Invoke(() => ProductInformationInstance.EppVersion);

        /// <summary>
        ///     Dalrotia.Sdk.dll version.
        /// </summary>
        public Result<Version, EpSdkError> EngineVersion => _epSdkApi.Invoke(() => ProductInformationInstance.EngineVersion);

        /// <summary>
        ///     Antimalware scan engine version.
        /// </summary>
        public Result<Version, EpSdkError> VdfVersion => _epSdkApi.Invoke(() => ProductInformationInstance.VdfVersion);

        /// <summary>
        /// Fixed threshold that the configurator API compares SdkVersion against (&gt;=) to choose
        /// between two SDK calls for protected registry keys. A new Version is built on each read.
        /// </summary>
        public Version EppEOL2024Version => new Version(1, 0, 2405, 2960);

        /// <summary>
        /// Reading _epSdkClient.Value here resolves the client on first use, and the cast needs the
        /// concrete EppClient. Any exception in this lambda comes back as the error branch the Lazy
        /// factory logs.
        /// </summary>
        private Result<IProductInformation, EpSdkError> CreateProductInformationInstance() =>
            _epSdkApi.Invoke<IProductInformation>(() => new ProductInformation((EppClient)_epSdkClient.Value));

        private IProductInformation ProductInformationInstance => _info.Value ?? throw new NotConnectedException();
    }
}
