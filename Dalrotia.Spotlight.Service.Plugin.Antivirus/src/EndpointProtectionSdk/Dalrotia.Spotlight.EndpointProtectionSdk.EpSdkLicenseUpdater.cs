/*
 * Pushes the license file from the product folder to the endpoint protection SDK when its content
 * has changed since the last successful push. EnsureLicenseIsLatest hashes the file with SHA-256
 * and compares that hash with the one kept in settings. Only on a mismatch, and only with a new
 * enough SDK, does it call UpdateLicense, record telemetry and store the new hash. Start runs the
 * check at once, waits for an updater status change while an update is in progress, or retries on
 * each SDK Connected event after a failed first check.
 */
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class EpSdkLicenseUpdater : IStartable
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly IFileSystemBackend _fileSystem;
        private readonly Lazy<IEpSdkConfiguratorApi> _epSdkConfiguratorApi;
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly IEventTracker _eventTracker;
        private readonly Lazy<IEpSdkApi> _epSdkApi;
        private readonly IGlobalSettings _settings;
        private readonly IProductInformationApi _productInformationApi;
        private readonly Serilog.ILogger _logger;

        private readonly string _licenseFilePath = Path.Combine(ProductDefinitions.ProductFolder, "EndpointProtectionSdk", "EndpointProtectionSDK.lic");
        /// <summary>
        /// Set after the first check that runs once the updater is idle, so later status changes do
        /// nothing.
        /// </summary>
        private bool _licenseUpdateChecked;

        public EpSdkLicenseUpdater(
            IEndpointProtectionInfo endpointProtectionInfo,
            IFileSystemBackend fileSystem,
            Lazy<IEpSdkConfiguratorApi> epSdkConfiguratorApi,
            IAntivirusUpdater antivirusUpdater,
            IEventTracker eventTracker,
            Lazy<IEpSdkApi> epSdkApi,
            IGlobalSettings settings,
            IProductInformationApi productInformationApi)
        {
            _logger = LoggerFactory.GetLogger<EpSdkLicenseUpdater>(Component.ModuleEpSdk);
            _endpointProtectionInfo = endpointProtectionInfo;
            _fileSystem = fileSystem;
            _epSdkConfiguratorApi = epSdkConfiguratorApi;
            _antivirusUpdater = antivirusUpdater;
            _eventTracker = eventTracker;
            _epSdkApi = epSdkApi;
            _settings = settings;
            _productInformationApi = productInformationApi;
        }

        public void Start()
        {
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return;
            }

            // While the updater is busy, only the status-change handler is attached in this
            // branch, and the Connected retry is not.
            if (_antivirusUpdater.IsUpdating)
            {
                _antivirusUpdater.StatusChanged += OnUpdaterStatusChanged;
            }
            else if (!EnsureLicenseIsLatest())
            {
                _epSdkApi.Value.Connected += OnConnected;
            }
        }

        /// <summary>
        /// Unsubscribes only after a successful check, so each further connection retries until the
        /// license is current, and each failure is logged.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            var result = EnsureLicenseIsLatest();
            if (result)
            {
                _epSdkApi.Value.Connected -= OnConnected;
            }
            else
            {
                _logger.Error($"Failed to update the EP license.");
            }
        }

        private void OnUpdaterStatusChanged(object sender, EventArgs e)
        {
            // Acts on the first status change that finds the updater idle. The flag is set
            // whatever the result, so this path checks only once.
            if (!_licenseUpdateChecked && !_antivirusUpdater.IsUpdating)
            {
                EnsureLicenseIsLatest();
                _licenseUpdateChecked = true;
            }
        }

        private bool EnsureLicenseIsLatest()
        {
            // A missing license file counts as success, so no retry is scheduled.
            if (!_fileSystem.FileExists(_licenseFilePath))
            {
                _logger.Debug("No EP SDK license to update.");
                return true;
            }

            // If reading or hashing fails, the hash is empty; with no stored hash the setting also
            // reads as empty, and the method returns true without updating.
            string hash = GetHashFromLicenseFile();
            if (hash == GetHashFromSettings())
            {
                _logger.Debug("EP SDK license is up to date.");
                return true;
            }

            // Returning false here makes Start fall back to the Connected retry.
            if (!IsEppVersionCompatible())
            {
                _logger.Information("EP SDK not reachable or version does not support updating the SDK license.");
                return false;
            }

            _logger.Information("Updating EP SDK license.");
            // On success the method logs, reports telemetry and stores the hash, so the next start
            // skips the update. On an error it reports the description and keeps the old hash, so
            // the update is tried again.
            return _epSdkConfiguratorApi.Value.UpdateLicense(_licenseFilePath).Match(
                success =>
                {
                    _logger.Information("EP SDK license updated.");
                    _eventTracker.EpSdkLicenseUpdate(true, string.Empty);
                    StoreHashToSettings(hash);
                    return success;
                },
                error =>
                {
                    error.Log(_logger, "Failed to update EP SDK license.");
                    _eventTracker.EpSdkLicenseUpdate(false, error.Description);
                    return false;
                });
        }

        private string GetHashFromSettings()
        {
            return _settings.Read(SettingsSections.Antivirus, "EppLicenseHash", string.Empty);
        }

        private void StoreHashToSettings(string hash)
        {
            _settings.Write(SettingsSections.Antivirus, "EppLicenseHash", hash);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the whole file and renders the 32-byte digest as 64 uppercase
        /// hex characters. Any exception is logged and yields an empty string.
        /// </summary>
        private string GetHashFromLicenseFile()
        {
            try
            {
                string content = _fileSystem.ReadAllText(_licenseFilePath);

                using (SHA256 sha = new SHA256Managed())
                {
                    sha.Initialize();
                    sha.ComputeHash(Encoding.UTF8.GetBytes(content));
                    return string.Concat(sha.Hash.Select(x => x.ToString("X2")));
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not compute EP License Hash");
                return string.Empty;
            }
        }

        /// <summary>
        /// The SDK version must be strictly greater than the threshold. For example, 1.0.2207.3142
        /// itself gives false and 1.0.2207.3143 gives true; a failed version lookup also gives
        /// false.
        /// </summary>
        private bool IsEppVersionCompatible()
        {
            var version = _productInformationApi.SdkVersion;

            return version.Match(
                v => v > new Version("1.0.2207.3142"),
                error =>
                {
                    _logger.Information("Failed to obtain EndpointProtectionSDK version.");
                    return false;
                });
        }
    }
}
