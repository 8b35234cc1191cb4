/*
 * Applies two settings to the endpoint protection SDK at service start: the three HTML blocking
 * pages used by web protection, and the default state of the USB notifier. Each step records its
 * success in settings so that later starts skip work already done: the pages through a SHA-256
 * hash of their combined content, and the USB state through a flag. Start runs both steps in
 * order. If either returns false, both are retried on each SDK Connected event until one run
 * succeeds.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog.Events;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class EpOnStartConfiguration : IStartable
    {
        /// <summary>
        /// Value sent to the SDK the first time the USB notifier default is set.
        /// </summary>
        private const bool UsbNotifierEnabledByDefault = true;
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly Lazy<IEpSdkApi> _epSdkApi;
        private readonly Lazy<INetProtectionConfiguratorApi> _netProtectionConfiguratorApi;
        private readonly Lazy<ISystemEventsConfiguratorApi> _systemEventsConfiguratorApi;
        private readonly IGlobalSettings _settings;
        private readonly IFileSystemBackend _fileSystem;
        private readonly Lazy<IProductInformationApi> _productInformationApi;
        /// <summary>
        /// SDK versions from this one upward, inclusive, accept the USB state call. Older versions
        /// skip that step as if it were done.
        /// </summary>
        private readonly Version _minSdkVersionSupportingSetUsbState = new Version("1.0.2403.2141");
        private readonly string _aucDetectionPage = Path.Combine(ProductDefinitions.ProductFolder, "Html", "AUCDetection.html");
        private readonly string _blacklistedPage = Path.Combine(ProductDefinitions.ProductFolder, "Html", "BlacklistedPageDetection.html");
        private readonly string _downloadDetectionPage = Path.Combine(ProductDefinitions.ProductFolder, "Html", "DownloadDetection.html");
        private readonly Serilog.ILogger _logger;

        public EpOnStartConfiguration(
            IEndpointProtectionInfo endpointProtectionInfo,
            Lazy<INetProtectionConfiguratorApi> netProtectionConfiguratorApi,
            IGlobalSettings settings,
            Lazy<IEpSdkApi> epSdkApi,
            IFileSystemBackend fileSystem,
            Lazy<ISystemEventsConfiguratorApi> systemEventsConfiguratorApi,
            Lazy<IProductInformationApi> productInformationApi)
        {
            _logger = LoggerFactory.GetLogger<EpOnStartConfiguration>(Component.ModuleEpm);
            _endpointProtectionInfo = endpointProtectionInfo;
            _netProtectionConfiguratorApi = netProtectionConfiguratorApi;
            _settings = settings;
            _epSdkApi = epSdkApi;
            _fileSystem = fileSystem;
            _systemEventsConfiguratorApi = systemEventsConfiguratorApi;
            _productInformationApi = productInformationApi;
        }

        public void Start()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return;
            }

            // The || short-circuits, so a failure in the pages step skips the USB step until the
            // Connected retry.
            if (!EnsureBlockingPagesAreTheLatest() || !SetUsbNotifierDefaultState())
            {
                _epSdkApi.Value.Connected += OnConnected;
            }
        }

        /// <summary>
        /// The &amp;&amp; also stops at the first failure. The handler unsubscribes only after both
        /// steps succeed; otherwise it logs and waits for the next connection.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            var result = EnsureBlockingPagesAreTheLatest() && SetUsbNotifierDefaultState();
            if (result)
            {
                _epSdkApi.Value.Connected -= OnConnected;
            }
            else
            {
                _logger.Error("Failed to perform startup configuration.");
            }
        }

        private bool EnsureBlockingPagesAreTheLatest()
        {
            string hash = GetHashFromBlockingPages();
            if (hash == GetHashFromSettings())
            {
                _logger.Debug("WebProtection blocking pages are up to date.");
                return true;
            }

            _logger.Information("Configuring NetProtection blocking pages.");
            // The three page paths are passed in a fixed order. The hash is stored only when the
            // SDK accepts them, so after a failure the old hash stays and the next run tries
            // again.
            return _netProtectionConfiguratorApi.Value.ConfigureBlockingPages(
                _aucDetectionPage,
                _blacklistedPage,
                _downloadDetectionPage).Match(
                    success =>
                    {
                        StoreHashToSettings(hash);
                        return success;
                    },
                    error =>
                    {
                        error.Log(_logger, "Failed to set NetProtection blocking pages.");
                        return false;
                    });
        }

        /// <summary>
        /// Concatenates the text of the three files before hashing, so a change in any page changes
        /// the hash. A missing or unreadable file makes the method return an empty string instead
        /// of throwing.
        /// </summary>
        private string GetHashFromBlockingPages()
        {
            try
            {
                string content = _fileSystem.ReadAllText(_aucDetectionPage) +
                                 _fileSystem.ReadAllText(_blacklistedPage) +
                                 _fileSystem.ReadAllText(_downloadDetectionPage);

                using (SHA256 sha = new SHA256Managed())
                {
                    sha.Initialize();
                    sha.ComputeHash(Encoding.UTF8.GetBytes(content));
                    return string.Concat(sha.Hash.Select(x => x.ToString("X2")));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not compute hash for blocking pages");
                return string.Empty;
            }
        }

        private string GetHashFromSettings()
        {
            return _settings.Read(SettingsSections.Antivirus, "NetProtectionPagesHash", string.Empty);
        }

        private void StoreHashToSettings(string hash)
        {
            _settings.Write(SettingsSections.Antivirus, "NetProtectionPagesHash", hash);
        }

        /// <summary>
        /// An unset flag reads as false, so the USB default is applied until one call succeeds and
        /// is skipped after that.
        /// </summary>
        private bool IsUsbNotifierDefaultStateConfigured()
        {
            return _settings.Read(SettingsSections.Antivirus, "UsbNotifierDefaultStateConfigured", false);
        }

        private void StoreUsbNotifierDefaultStateConfigured()
        {
            _settings.Write(SettingsSections.Antivirus, "UsbNotifierDefaultStateConfigured", true);
        }

        private bool SetUsbNotifierDefaultState()
        {
            if (IsUsbNotifierDefaultStateConfigured())
            {
                _logger.Debug("Usb notifier default state already configured.");
                return true;
            }

            // An unsupported or unreadable SDK version returns true without storing the flag. The
            // check therefore runs again on every start and can apply the default after an SDK
            // upgrade.
            if (!IsSetUsbStateSupported())
            {
                _logger.Debug("Setting USB notifier default state is not supported by this version.");
                return true;
            }

            _logger.Information("Setting USB notifier default state.");
            return _systemEventsConfiguratorApi.Value.SetUsbNotifier(UsbNotifierEnabledByDefault).Match(
                success =>
                {
                    StoreUsbNotifierDefaultStateConfigured();
                    return success;
                },
                error =>
                {
                    // A timeout is logged as a warning and any other error as an error. Both
                    // return false, so the Connected retry stays subscribed.
                    _logger.Write(
                        error.Code == ReturnCode.RequestTimedOut ? LogEventLevel.Warning : LogEventLevel.Error,
                        "Failed to set USB notifier default state: {ErrorCode} ({ErrorDescription})",
                        error.Code,
                        error.Description);
                    return false;
                });
        }

        /// <summary>
        /// For example, 1.0.2403.2141 itself is supported and 1.0.2403.2140 is not; a failed
        /// version lookup counts as unsupported.
        /// </summary>
        private bool IsSetUsbStateSupported()
        {
            Result<Version, EpSdkError> version = _productInformationApi.Value.SdkVersion;
            return version.Match(
                    v => v >= _minSdkVersionSupportingSetUsbState,
                    error =>
                    {
                        _logger.Information("Failed to obtain EndpointProtectionSDK version.");
                        return false;
                    });
        }
    }
}
