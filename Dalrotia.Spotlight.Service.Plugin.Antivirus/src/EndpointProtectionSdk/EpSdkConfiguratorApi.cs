/*
 * Reads and writes endpoint protection SDK settings (log level, maximum log file size, product
 * type, threat category prefixes) and installs licenses. Each accessor runs through
 * IEpSdkApi.Invoke, and its delegate reads SdkConfigurationInstance, which creates a single
 * Configuration object on first use. The factory itself runs inside that outer Invoke delegate, so
 * the NotConnectedException it throws on failure becomes a NotConnected error result rather than
 * an exception to the caller. UpdateLicense picks between an OEM license update and a trusted,
 * recorder-based update according to the SDK version.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MessageRpc.Net;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IEpSdkConfiguratorApi))]
    internal sealed class EpSdkConfiguratorApi : IEpSdkConfiguratorApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<EpSdkConfiguratorApi>(Component.EndpointProtectionSDKWrapper);

        private readonly IEpSdkApi _epSdkApi;
        private readonly IProductInformationApi _productInformationApi;
        private readonly Lazy<IConfiguration> _sdkConfiguration;
        private readonly Lazy<IEpSdkClient> _epSdkClient;

        public EpSdkConfiguratorApi(IEpSdkApi epSdkApi, IProductInformationApi productInformationApi, Lazy<IEpSdkClient> epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _productInformationApi = productInformationApi;
            _epSdkClient = epSdkClient;
            // Created once on first success; if creation fails, NotConnectedException is thrown and
            // creation is tried again on the next call.
            _sdkConfiguration = new Lazy<IConfiguration>(() =>
                CreateConfigurationInstance()
                    .Match(
                        instance => instance,
                        error =>
                        {
                            // EpSdkError.Log chooses the severity from the error code. Returning
                            // null then triggers the throw, so PublicationOnly never caches a
                            // failure.
                            error.Log(_logger, "Failed to create Configuration instance.");
                            return null;
                        }) ?? throw new NotConnectedException(),
                LazyThreadSafetyMode.PublicationOnly);
        }

        public Result<LogLevel, EpSdkError> GetLogLevel()
        {
            return _epSdkApi.Invoke(() => SdkConfigurationInstance.EnabledLogLevel);
        }

        public Result<bool, EpSdkError> SetLogLevel(LogLevel level)
        {
            return _epSdkApi.Invoke(() =>
            {
                SdkConfigurationInstance.EnabledLogLevel = level;
                return true;
            });
        }

        public Result<ulong, EpSdkError> GetLogMaxFileSize()
        {
            return _epSdkApi.Invoke(() => SdkConfigurationInstance.LogMaxFileSize);
        }

        public Result<bool, EpSdkError> SetLogMaxFileSize(ulong size)
        {
            return _epSdkApi.Invoke(() =>
            {
                SdkConfigurationInstance.LogMaxFileSize = size;
                return true;
            });
        }

        public Result<string, EpSdkError> GetProductType()
        {
            return _epSdkApi.Invoke(() => SdkConfigurationInstance.ProductType);
        }

        public Result<bool, EpSdkError> SetProductType(string type)
        {
            return _epSdkApi.Invoke(() =>
            {
                SdkConfigurationInstance.ProductType = type;
                return true;
            });
        }

        /// <summary>
        /// The result depends only on whether the SDK version could be read. The Results of the
        /// license calls are not inspected, and false is returned as a plain value rather than as
        /// an EpSdkError.
        /// </summary>
        public Result<bool, EpSdkError> UpdateLicense(string newLicensePath)
        {
            return _productInformationApi.SdkVersion.Match(
                version =>
                {
                    // starting Endpoint Protection EOL2024, only oem licenses are permitted
                    if (version >= _productInformationApi.EppEOL2024Version)
                        _epSdkApi.Invoke(() => SdkConfigurationInstance.UpdateOemLicense(newLicensePath));
                    else
                        _epSdkApi.InvokeAsTrusted(messageRecorder =>
                        {
                            new Configuration(messageRecorder).UpdateLicense(newLicensePath);
                            return true;
                        });
                    return true;
                },
                error =>
                {
                    _logger.Information("Failed to obtain EndpointProtectionSDK version.");
                    return false;
                });
        }

        public Result<List<ThreatCategory>, EpSdkError> GetThreatCategories()
        {
            // Maps each PrefixListEntry to a ThreatCategory, with Prefix becoming Category and
            // IsActive becoming Active. SetThreatCategories applies the reverse mapping.
            return _epSdkApi.Invoke(() =>
                SdkConfigurationInstance.PrefixList_Get()
                    .Select(x => new ThreatCategory(x.Prefix, x.IsActive))
                    .ToList());
        }

        public Result<bool, EpSdkError> SetThreatCategories(List<ThreatCategory> threatCategories)
        {
            return _epSdkApi.Invoke(() =>
            {
                // The whole converted list goes in a single PrefixList_Set call. A null list makes
                // Select throw ArgumentNullException inside Invoke, which is reported as
                // UnexpectedError.
                SdkConfigurationInstance.PrefixList_Set(threatCategories.Select(x => new PrefixListEntry
                {
                    Prefix = x.Category,
                    IsActive = x.Active
                }).ToList());
                return true;
            });
        }

        private Result<IConfiguration, EpSdkError> CreateConfigurationInstance()
        {
            // Goes through Invoke, so a missing or disconnected SDK yields an error result that
            // the Lazy factory logs.
            return _epSdkApi.Invoke<IConfiguration>(() => new Configuration((EppClient)_epSdkClient.Value));
        }

        /// <summary>
        /// Should the Lazy ever hold null, this throw ensures callers still see
        /// NotConnectedException.
        /// </summary>
        private IConfiguration SdkConfigurationInstance => _sdkConfiguration.Value
                                                           ?? throw new NotConnectedException();
    }
}
