/*
 * Exposes real-time protection settings under the key "Rtp" by name. Each get, set and reset goes
 * straight to the injected configurator API, and its success-or-error result is turned into a
 * plain value. There is no local cache, so every call reflects the API's current state. The API
 * keeps file extensions with a leading dot and callers see them without it: writes add the dot and
 * reads strip it. The four archive values live in one ArchivesSettings object, so changing one
 * field means fetching the whole object, editing it and writing it back, while API failures are
 * logged and replaced with fallback values instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp;
using Dalrotia.Spotlight.Service.Core.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Settings
{
    /// <summary>
    /// The DryIoc export attribute registers this class as an ISettingsProvider under the name
    /// "Rtp", the same string that Key returns.
    /// </summary>
    [ExportEx("Rtp", typeof(ISettingsProvider))]
    internal class RtpSettingsProvider : ISettingsProvider
    {
        private readonly IRealTimeProtectionConfiguratorApi _realTimeProtectionConfiguratorApi;

        private readonly ILogger _logger = LoggerFactory.GetLogger<RtpSettingsProvider>();

        public RtpSettingsProvider(IRealTimeProtectionConfiguratorApi realTimeProtectionConfiguratorApi)
        {
            _realTimeProtectionConfiguratorApi = realTimeProtectionConfiguratorApi;
        }

        /// <summary>
        /// The value is boxed into an object and then cast to T, so T must match the boxed type
        /// exactly (bool for the two flags, List&lt;string&gt; for FileExtensions, and the
        /// ArchivesSettings property type for the other archive values), or the cast throws
        /// InvalidCastException. Unknown names throw ArgumentException.
        /// </summary>
        public T GetSetting<T>(string name)
        {
            object retValue;
            switch (name)
            {
                case "IsScanNetworkDrivesEnabled":
                    var result = _realTimeProtectionConfiguratorApi.GetScanNetworkDrivesEnabled();
                    // A failed read is logged and reported as false, so a disabled setting and an
                    // API error look the same to the caller.
                    retValue = result.Match(
                        isEnabled => isEnabled,
                        error =>
                        {
                            error.Log(_logger, "Failed to get ScanNetworkDrives setting.");
                            return false;
                        });
                    break;
                case "FileExtensions":
                    retValue = GetFileExtensionList();
                    break;
                case "IsArchiveScanEnabled":
                case "ArchiveMaxRecursion":
                case "ArchiveMaxCount":
                case "ArchiveMaxSize":
                    retValue = GetArchiveSetting(name);
                    break;
                default:
                    throw new ArgumentException("name");
            }

            return (T)retValue;
        }

        /// <summary>
        /// Returns true only when the API call succeeds. API errors are logged and give false, and
        /// unknown names throw ArgumentException.
        /// </summary>
        public bool SetSetting<T>(string name, T value)
        {
            switch (name)
            {
                case "IsScanNetworkDrivesEnabled":
                    // Convert.ToBoolean accepts a bool, a number (non-zero means true) or the
                    // strings "True"/"False". Any other string throws FormatException.
                    var result = _realTimeProtectionConfiguratorApi.SetScanNetworkDrivesEnabled(Convert.ToBoolean(value));
                    return result.Match(
                        success => true,
                        error =>
                        {
                            error.Log(_logger, "Failed to get ScanNetworkDrives setting.");
                            return false;
                        });
                case "FileExtensions":
                    // Casting through object lets a generic T reach IEnumerable<string>. It throws
                    // InvalidCastException if value is not really a string sequence.
                    return SetFileExtensionListWithSeparator((IEnumerable<string>)(object)value);
                case "IsArchiveScanEnabled":
                case "ArchiveMaxRecursion":
                case "ArchiveMaxCount":
                case "ArchiveMaxSize":
                    return SetArchiveSetting(name, value);
                default:
                    throw new ArgumentException("name");
            }
        }

        /// <summary>
        /// FileExtensions is the only setting that can be reset, and every other name throws
        /// ArgumentException.
        /// </summary>
        public T Reset<T>(string name)
        {
            object retValue;
            switch (name)
            {
                case "FileExtensions":
                    // Fetches the API defaults and writes them as the current list. If the
                    // defaults can't be fetched, the error is logged and an empty list is
                    // returned, with nothing written.
                    retValue = _realTimeProtectionConfiguratorApi.GetDefaultFilteredFileExtensions().Match(
                        extensionsList =>
                        {
                            if (!SetFilteredFileExtensions(extensionsList))
                            {
                                // in case we couldn't set file extensions, we'll return the current list
                                return GetFileExtensionList();
                            }
                            else
                            {
                                // Strips the dots so the result matches what GetSetting returns,
                                // for example ".exe" becomes "exe".
                                return extensionsList.Select(x => x.TrimStart('.')).ToList();
                            }
                        },
                        error =>
                        {
                            error.Log(_logger, "Failed to get default filtered file extensions setting.");
                            return new List<string>();
                        });
                    break;
                default:
                    throw new ArgumentException("name");
            }

            return (T)retValue;
        }

        public bool SetSettingsCollection(IEnumerable<Setting> settings)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<Setting> GetSettingsCollection()
        {
            throw new NotSupportedException();
        }

        public string Key => "Rtp";

        public event EventHandler<string[]> SettingsChanged;

        /// <summary>
        /// Reads the current archive settings, changes only the named field and writes the whole
        /// object back. If the read fails, nothing is written and false is returned.
        /// </summary>
        private bool SetArchiveSetting<T>(string name, T value)
        {
            return _realTimeProtectionConfiguratorApi.GetArchiveSettings().Match(
                archiveSettings =>
                {
                    switch (name)
                    {
                        case "IsArchiveScanEnabled":
                            archiveSettings.IsArchiveScanEnabled = Convert.ToBoolean(value);
                            break;
                        case "ArchiveMaxRecursion":
                            // Converts the value to the unsigned types, so a negative or too-large
                            // number throws OverflowException out of SetSetting.
                            archiveSettings.ArchiveMaxRecursion = Convert.ToUInt32(value);
                            break;
                        case "ArchiveMaxCount":
                            archiveSettings.ArchiveMaxCount = Convert.ToUInt64(value);
                            break;
                        case "ArchiveMaxSize":
                            archiveSettings.ArchiveMaxSize = Convert.ToUInt64(value);
                            break;
                        default:
                            throw new ArgumentException("name");
                    }

                    // The other archive fields keep the values just read, so one call changes only
                    // one field.
                    return SetArchiveSettings(archiveSettings);
                },
                error =>
                {
                    error.Log(_logger, "Failed to get current archive settings.");
                    return false;
                });
        }

        private bool SetArchiveSettings(ArchivesSettings archiveSettings)
        {
            var result = _realTimeProtectionConfiguratorApi.SetArchiveSettings(archiveSettings);
            return result.Match(
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to set archive settings.");
                    return false;
                });
        }

        /// <summary>
        /// If the read fails, the error is logged, archiveSettings keeps its
        /// default(ArchivesSettings) value, and the switch below still reads from it.
        /// </summary>
        private object GetArchiveSetting(string name)
        {
            ArchivesSettings archiveSettings = default(ArchivesSettings);
            _realTimeProtectionConfiguratorApi.GetArchiveSettings().Match(
                settings =>
                {
                    archiveSettings = settings;
                },
                error =>
                {
                    error.Log(_logger, "Failed to get archive settings.");
                });

            switch (name)
            {
                case "IsArchiveScanEnabled":
                    return archiveSettings.IsArchiveScanEnabled;
                case "ArchiveMaxRecursion":
                    return archiveSettings.ArchiveMaxRecursion;
                case "ArchiveMaxCount":
                    return archiveSettings.ArchiveMaxCount;
                case "ArchiveMaxSize":
                    return archiveSettings.ArchiveMaxSize;
                default:
                    throw new ArgumentException("name");
            }
        }

        /// <summary>
        /// Returns the current extensions without dots. If the read fails or the list is empty, it
        /// falls back to the API defaults, and if that also fails it returns an empty list.
        /// </summary>
        private List<string> GetFileExtensionList()
        {
            var retValue = _realTimeProtectionConfiguratorApi.GetFilteredFileExtensions().Match(
                extensions => extensions,
                error =>
                {
                    error.Log(_logger, "Failed to get filtered extensions list.");
                    return null;
                });
            // A null here means the read failed. Both null and an empty list lead to the defaults.
            if (retValue == null || retValue.Count == 0)
            {
                retValue = GetDefaultFilteredExtensions();
            }

            // TrimStart removes every leading dot, so ".exe" and "..exe" both give "exe".
            return retValue?.Select(x => x.TrimStart('.')).ToList() ?? new List<string>();
        }

        private List<string> GetDefaultFilteredExtensions()
        {
            return _realTimeProtectionConfiguratorApi.GetDefaultFilteredFileExtensions().Match(
                extensionsList => extensionsList,
                error =>
                {
                    error.Log(_logger, "Failed to get default filtered file extensions setting.");
                    return new List<string>();
                });
        }

        private bool SetFilteredFileExtensions(List<string> extensions)
        {
            return _realTimeProtectionConfiguratorApi.SetFilteredFileExtensions(extensions).Match(
                success => true,
                error =>
                {
                    error.Log(_logger, "Failed to set default filtered file extensions.");
                    return false;
                });
        }

        /// <summary>
        /// Adds a leading dot to each name before it is stored, for example ["exe","dll"] becomes
        /// [".exe",".dll"], which is the reverse of the stripping done on read.
        /// </summary>
        private bool SetFileExtensionListWithSeparator(IEnumerable<string> newList)
        {
            return SetFilteredFileExtensions(newList.Select(x => $".{x}").ToList());
        }
    }
}
