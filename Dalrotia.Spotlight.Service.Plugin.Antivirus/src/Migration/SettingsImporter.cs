/*
 * Carries stored migration settings (scan path exclusions, the archive-scan flag and process
 * exclusions) into the scanner configuration when the service starts. Start does nothing unless
 * the protection SDK is installed and stored settings exist. If the first import fails, it retries
 * on every Connected event from the SDK API. The stored settings are cleared only after an import
 * succeeds, and the handler is then detached.
 */
using System;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
  [ExportEx(typeof(IManagedService), IfAlreadyExported = IfAlreadyExported.AppendNotKeyed)]
  internal class SettingsImporter : IStartable
  {
    private readonly IMigrationSettingsStorage _storage;
    private readonly IEndpointProtectionInfo _epInfo;
    private readonly ISettingsServiceHost _settings;
    /// <summary>
    /// The APIs are held lazily, so they are only resolved once an import actually runs. The early
    /// returns in Start never create them.
    /// </summary>
    private readonly Lazy<IScannerConfiguratorApi> _scannerConfiguratorApi;
    private readonly Lazy<IEpSdkApi> _epSdkApi;
    private readonly ILogger _logger = LoggerFactory.GetLogger<SettingsImporter>(Component.Antivirus);

    public SettingsImporter(IMigrationSettingsStorage storage, IEndpointProtectionInfo epInfo,
      ISettingsServiceHost settings, Lazy<IScannerConfiguratorApi> scannerConfiguratorApi,
      Lazy<IEpSdkApi> epSdkApi)
    {
      _storage = storage;
      _epInfo = epInfo;
      _settings = settings;
      _scannerConfiguratorApi = scannerConfiguratorApi;
      _epSdkApi = epSdkApi;
    }

    public void Start()
    {
      if (!_epInfo.IsProtectionSdkInstalled)
      {
        _logger.Information("EP SDK is not installed");
        return;
      }

      var settings = _storage.Get();

      if (settings == null)
      {
        _logger.Information("No settings to import");
        return;
      }

      _logger.Information("Importing settings");

      if (Import(settings.Value))
      {
        _storage.Clear();
      }
      else
      {
        // The retry waits for the SDK to connect. The storage is left untouched so that
        // OnConnected can read the same settings again.
        _epSdkApi.Value.Connected += OnConnected;
      }
    }

    /// <summary>
    /// A failed retry stays subscribed, so the import is attempted again on each later Connected
    /// event until one succeeds.
    /// </summary>
    private void OnConnected(object sender, EventArgs e)
    {
      var settings = _storage.Get();

      if (Import(settings.Value))
      {
        _epSdkApi.Value.Connected -= OnConnected;
        _storage.Clear();
      }
      else
      {
        _logger.Error("Failed to import settings.");
      }
    }

    private bool Import(ExtractedSettings settings)
    {
      // The process exclusions are only imported after the scan settings succeed. A scan failure
      // skips them, and the next retry imports both again.
      return ImportScanSettings(settings.Scan) && ImportRtpSettings(settings.Rtp);
    }

    private bool ImportScanSettings(ExtractedSettings.ScanSettings scanSettings)
    {
      // If the current list cannot be read, it counts as empty, so every stored path is sent to
      // AddExcludedPaths.
      var alreadyExcludedPaths = _scannerConfiguratorApi.Value.GetExcludedPaths()
        .Match(paths => paths,
          error =>
          {
            error.Log(_logger, "Failed to get list of excluded paths");
            return Enumerable.Empty<string>();
          });

      // Except also removes duplicates. For example, stored {a, b, b} with {a} already excluded
      // gives [b]. A null stored list adds nothing.
      var pathsToAdd = (scanSettings.ExcludedPaths ?? Enumerable.Empty<string>())
        .Except(alreadyExcludedPaths)
        .ToList();
      
      var success = _scannerConfiguratorApi.Value.AddExcludedPaths(pathsToAdd)
        .Match(isSuccess => isSuccess, error =>
        {
          error.Log(_logger, "Failed to add excluded paths to scan configuration.");
          return false;
        });

      // SET ON-DEMAND
      // ARCHIVE SCAN SETTINGS
      SetOnDemandScanSetting("OnDemandScanArchives", scanSettings.Archives);
      // The archive setting is written whatever the outcome, and only the add-paths result decides
      // success.
      return success;
    }

    private bool ImportRtpSettings(ExtractedSettings.RtpSettings rtpSettings)
    {
      var alreadyExcludedProcesses = _scannerConfiguratorApi.Value.GetExcludedProcesses()
        .Match(processes => processes,
          error =>
          {
            error.Log(_logger, "Failed to get list of excluded processes.");
            return Enumerable.Empty<string>();
          });

      // Same difference as for paths: stored processes that are already excluded or repeated are
      // dropped before the add.
      var processedToAdd = (rtpSettings.ExcludedProcesses ?? Enumerable.Empty<string>())
        .Except(alreadyExcludedProcesses)
        .ToList();
      
      return _scannerConfiguratorApi.Value.AddExcludedProcesses(processedToAdd)
        .Match(isSuccess => isSuccess, error =>
        {
          error.Log(_logger, "Failed to add excluded processes to scan configuration.");
          return false;
        });
    }

    /// <summary>
    /// Every value is written under the "VirusScanSettings" provider key. The setting name is
    /// supplied by the caller.
    /// </summary>
    private void SetOnDemandScanSetting<T>(string name, T value)
    {
      _settings.SetSetting(
        new SetSettingArgs<T>
        {
          SettingsProviderKey = "VirusScanSettings",
          Name = name,
          Value = value
        });
    }
  }
}
