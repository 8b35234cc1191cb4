/*
 * A scheduled job that reads the legacy antivirus INI file, turns its archive-scan flag and two
 * Guard-section exclusion lists into ExtractedSettings, and passes them to migration storage. The
 * scheduler treats it as valid and runnable only while the protection SDK reports that it is not
 * installed. Execute loads the file into the shared INI reader before extracting, because every
 * helper below reads that reader's state. Any exception during reading, extracting or storing is
 * logged, and the job reports false.
 */
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Migration
{
    using System;
    using System.IO;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Scheduler;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Core.Scheduler;
    using DryIocAttributes;

    [ExportEx(typeof(ISchedulerExecutor))]
    internal class SettingsExtractor : ISchedulerExecutor
    {
        private readonly IEndpointProtectionInfo _epInfo;
        private readonly IIniFileReader _iniFile;
        private readonly IMigrationSettingsStorage _storage;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SettingsExtractor>(Component.FileSystem);
        private readonly string _legacyAvConfigFile =
            Path.Combine(
                ProductDefinitions.ProgramDataPath,
                ProductDefinitions.CompanyName,
                "Antivirus",
                "CONFIG",
                "AVWIN.INI");

        public SettingsExtractor(IEndpointProtectionInfo epInfo, IIniFileReader iniFile, IMigrationSettingsStorage storage)
        {
            _epInfo = epInfo;
            _iniFile = iniFile;
            _storage = storage;
        }

        /// <summary>
        /// The executor id is looked up in the shared Definitions table by its TaskExecutor entry.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.LegacyAvSettingsExtractor];

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            return !_epInfo.IsProtectionSdkInstalled;
        }

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return !_epInfo.IsProtectionSdkInstalled;
        }

        /// <summary>
        /// Returns true only when the file was read and the settings were stored without an
        /// exception.
        /// </summary>
        public bool Execute(ExecuteMode mode, string arguments)
        {
            try
            {
                // Must come before ExtractSettings, because GetValue and GetSection depend on the
                // lookup built here.
                _iniFile.ReadFromFile(_legacyAvConfigFile);

                var settings = ExtractSettings();
                _storage.Store(settings);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Could not extract settings for migration");
            }

            return false;
        }

        private ExtractedSettings ExtractSettings()
        {
            return
                new ExtractedSettings
                {
                    Rtp = GetRtpSettings(),
                    Scan = GetScanSettings()
                };
        }

        private ExtractedSettings.ScanSettings GetScanSettings()
        {
            // Archive scanning defaults to on when the key is missing or its value is not
            // recognised.
            var archives = GetBool("Scanner", "ScanArchiveScan", true);
            // Keeps the Guard entries whose key is "Path" followed by a number. "Path3" is kept,
            // while "PathX" and a bare "Path" (which leaves an empty string) are dropped. Values
            // come out in the order GetSection yields them.
            var scanExcludedPaths = _iniFile.GetSection("Guard")
                .Where(x => x.Key.StartsWith("Path"))
                .Where(x => int.TryParse(x.Key.Replace("Path", string.Empty), out var _))
                .Select(x => x.Value).ToArray();

            return new ExtractedSettings.ScanSettings { Archives = archives, ExcludedPaths = scanExcludedPaths };
        }

        private ExtractedSettings.RtpSettings GetRtpSettings()
        {
            // The same numbered-key filter as the scan paths, using the "OnAccessExcludedProcess"
            // prefix in the same Guard section.
            var rtpExcludedPaths = _iniFile.GetSection("Guard")
                .Where(x => x.Key.StartsWith("OnAccessExcludedProcess"))
                .Where(x => int.TryParse(x.Key.Replace("OnAccessExcludedProcess", string.Empty), out var _))
                .Select(x => x.Value).ToArray();
            return new ExtractedSettings.RtpSettings() { ExcludedProcesses = rtpExcludedPaths };
        }

        private bool GetBool(string section, string key, bool @default)
        {
            var value = _iniFile.GetValue(section, key);
            if (value == "0")
            {
                return false;
            }

            if (value == "1")
            {
                return true;
            }

            var parsed = bool.TryParse(value, out var res);
            return parsed ? res : @default;
        }
    }
}
