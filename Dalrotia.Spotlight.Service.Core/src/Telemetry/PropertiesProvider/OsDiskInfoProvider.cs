/*
 * Reports whether the Windows system drive is an SSD or HDD for heartbeats. The answer is looked
 * up in memory first, then in global settings, and is detected only when neither has it. Whatever
 * is detected, including a failure result, is written to settings, so later runs read the stored
 * value instead.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Disk;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Telemetry.PropertiesProvider
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    internal sealed class OsDiskInfoProvider : IHeartbeatPropertiesProvider
    {
        private const string OsDiskTypeKey = "OsDiskType";

        private readonly ILogger _logger = LoggerFactory.GetLogger<OsDiskInfoProvider>();
        private readonly IEnvironment _environment;
        private readonly IDiskInfoBackend _diskInfoBackend;
        private readonly IGlobalSettings _globalSettings;
        private string _osDiskType;

        public OsDiskInfoProvider(
            IEnvironment environment,
            IDiskInfoBackend diskInfoBackend,
            IGlobalSettings globalSettings)
        {
            _environment = environment;
            _diskInfoBackend = diskInfoBackend;
            _globalSettings = globalSettings;
        }

        /// <summary>
        /// As an iterator, nothing here runs until the result is enumerated.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            if (_osDiskType == null)
            {
                _osDiskType = _globalSettings.Read<string>(SettingsSections.Other, OsDiskTypeKey, null);
            }

            if (_osDiskType == null)
            {
                try
                {
                    // A Windows folder of C:\Windows gives the root C:\ and the drive letter 'C'.
                    var systemDriveLetter = System.IO.Path.GetPathRoot(_environment.GetWindowsFolder())[0];
                    _osDiskType = _diskInfoBackend.IsSsd(systemDriveLetter) ? DiskType.Ssd.ToString() : DiskType.Hdd.ToString();
                }
                catch (Exception exc)
                {
                    _logger.Error(exc, "Failed to detect system drive type");
                    _osDiskType = DiskType.Failed.ToString();
                }
                finally
                {
                    // This runs in finally so that a "Failed" result is stored too, and detection
                    // is not retried after it.
                    _globalSettings.Write(SettingsSections.Other, OsDiskTypeKey, _osDiskType);
                }
            }

            yield return new KeyValuePair<string, object>("os_disk_type", _osDiskType.ToString());
        }

        /// <summary>
        /// Member names are stored and reported through ToString, so renaming a member changes the
        /// saved and sent text.
        /// </summary>
        private enum DiskType
        {
            Failed,
            Ssd,
            Hdd
        }
    }
}
