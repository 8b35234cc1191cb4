/*
 * Exposes the endpoint-protection SDK's configuration settings as Result values: log level, log
 * file size limit, product type, threat-category prefixes and the license. Each SDK call runs
 * inside a delegate passed to _epSdkApi.Invoke. The SDK Configuration object is built lazily on
 * first use. If building it fails, the class listens for Connected and installs a fresh lazy
 * builder so that a later call can succeed. Log levels are translated in both directions through
 * one shared map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class EpSdkConfiguratorApi : IEpSdkConfiguratorApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<EpSdkConfiguratorApi>(Component.Antivirus);

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Four pairs, read forwards by ToClientLogLevel and backwards by ToAntivirusLogLevel. The
        /// SDK values are distinct, so the reverse lookup finds at most one key.
        /// </summary>
        private readonly Dictionary<AntivirusLogLevel, LogLevel> _logLevels =
            new Dictionary<AntivirusLogLevel, LogLevel>
            {
                { AntivirusLogLevel.Error, LogLevel.Error },
                { AntivirusLogLevel.Off, LogLevel.Off },
                { AntivirusLogLevel.Warning, LogLevel.Warning },
                { AntivirusLogLevel.Info, LogLevel.Information }
            };

        /// <summary>
        /// Not readonly because OnConnected replaces it. A Lazy whose factory returned null keeps
        /// returning that null, so replacing the Lazy is the only way to retry creation.
        /// </summary>
        private Lazy<IConfiguration> _sdkConfiguration;

        public EpSdkConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // The factory runs on the first SdkConfigurationInstance read, not here. Lazy caches
            // the null result, so the failure branch, including the Connected subscription, runs
            // at most once for this Lazy.
            _sdkConfiguration = new Lazy<IConfiguration>(() => CreateConfigurationInstance()
                .Match(instance => instance, error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create Configuration instance.");
                    return null;
                }));
        }

        public Result<AntivirusLogLevel, EpSdkError> GetLogLevel()
        {
            // The SDK level is mapped back to the plugin enum, for example LogLevel.Information
            // becomes AntivirusLogLevel.Info. A NotConnectedException from
            // SdkConfigurationInstance is thrown inside the delegate given to Invoke.
            return _epSdkApi.Invoke(() => ToAntivirusLogLevel(
                SdkConfigurationInstance.EnabledLogLevel));
        }

        public Result<bool, EpSdkError> SetLogLevel(AntivirusLogLevel level)
        {
            return _epSdkApi.Invoke(() =>
            {
                // An unmapped input is written as LogLevel.Off, which switches SDK logging off
                // rather than failing the call.
                SdkConfigurationInstance.EnabledLogLevel = ToClientLogLevel(level);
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

        public Result<bool, EpSdkError> UpdateLicense(string newLicensePath)
        {
            // Builds its own Configuration over the recorder handed in by InvokeAsTrusted, so it
            // neither reads nor fills the cached instance.
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var sdkConfiguration = new Configuration((MessageRecorder)messageRecorder);
                sdkConfiguration.UpdateLicense(newLicensePath);
                return true;
            });
        }

        public Result<List<ThreatCategory>, EpSdkError> GetThreatCategories()
        {
            return _epSdkApi.Invoke(() => SdkConfigurationInstance.PrefixList_Get()
                .Select(x => new ThreatCategory(x.Prefix, x.IsActive))
                .ToList());
        }

        public Result<bool, EpSdkError> SetThreatCategories(List<ThreatCategory> threatCategories)
        {
            return _epSdkApi.Invoke(() =>
            {
                // The whole list is sent in one PrefixList_Set call. A null list makes Select
                // throw inside the delegate.
                var list = threatCategories.Select(x => new PrefixListEntry
                    { Prefix = x.Category, IsActive = x.Active }).ToList();
                SdkConfigurationInstance.PrefixList_Set(list);
                return true;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            // Only installs a new lazy builder; creation waits for the next settings call. On
            // success the handler detaches itself. On failure it stays attached, and the next
            // Connected event installs another builder.
            _sdkConfiguration = new Lazy<IConfiguration>(() => CreateConfigurationInstance()
                .Match(instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                }, error =>
                {
                    _logger.Error("Failed to create Configuration instance");
                    return null;
                }));
        }

        private Result<IConfiguration, EpSdkError> CreateConfigurationInstance()
        {
            // Also runs from inside other Invoke delegates, because the Lazy is first read there.
            // The cast requires the injected client to be an EppClient.
            return _epSdkApi.Invoke(() => (IConfiguration)new Configuration((EppClient)_epSdkClient));
        }

        private IConfiguration SdkConfigurationInstance
        {
            // Null means creation failed. Every settings call then throws NotConnectedException
            // inside its delegate until a rebuilt Lazy yields an instance.
            get => _sdkConfiguration.Value ?? throw new NotConnectedException();
        }

        private LogLevel ToClientLogLevel(AntivirusLogLevel level)
        {
            if (_logLevels.TryGetValue(level, out var logLevel))
            {
                return logLevel;
            }
            else
            {
                // Any AntivirusLogLevel value outside the four mapped keys lands here.
                _logger.Error("Unmapped Spotlight log level: {AntivirusLogLevel}", level);
                return LogLevel.Off;
            }
        }

        private AntivirusLogLevel ToAntivirusLogLevel(LogLevel level)
        {
            // Scans the map by value, for example LogLevel.Warning matches the Warning key. An SDK
            // level with no matching value falls through to the logged Off default.
            return _logLevels.Where(map => map.Value == level).Select(map => map.Key)
                .FirstOrNone()
                .ValueOr(() =>
                {
                    _logger.Error("Unmapped EPP log level: {LogLevel}", level);
                    return AntivirusLogLevel.Off;
                });
        }
    }
}
