/*
 * Looks up installed-program entries under the local machine Uninstall registry key and reads
 * values from them. Each query enumerates that key's subkeys with wow64 true first and then with
 * wow64 false, keeps only the subkeys that RegistryKeyMatcher accepts for the given detection
 * info, and takes the first result. Exists checks for any matching key, while GetAppVersion and
 * GetInstallDirectory read DisplayVersion and InstallLocation.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Uninstall
{
    [ExportEx(typeof(IUninstallInfo))]
    public class UninstallInfo : IUninstallInfo
    {
        private const string LocalMachineHive = "HKEY_LOCAL_MACHINE";

        private readonly IRegistry _registry;

        public UninstallInfo(IRegistry registry)
        {
            _registry = registry;
        }

        public bool Exists(UninstallKeyDetectionInfo detectionInfo)
        {
            return GetUninstallKey(detectionInfo).HasValue();
        }

        public Maybe<string> GetAppVersion(UninstallKeyDetectionInfo detectionInfo)
        {
            return GetUninstallValue("DisplayVersion", detectionInfo);
        }

        public Maybe<string> GetInstallDirectory(UninstallKeyDetectionInfo detectionInfo)
        {
            return GetUninstallValue("InstallLocation", detectionInfo);
        }

        private Maybe<string> GetUninstallValue(string valueName, UninstallKeyDetectionInfo detectionInfo)
        {
            // The first value is taken across matching keys in view order, so a value found with
            // wow64 true comes before one found with wow64 false.
            return GetValues(valueName, LocalMachineHive, detectionInfo).FirstOrNone();
        }

        private IEnumerable<string> GetValues(string valueName, string hiveRoot, UninstallKeyDetectionInfo detectionInfo)
        {
            return GetValues(valueName, hiveRoot, wow64: true, detectionInfo: detectionInfo)
                   .Concat(GetValues(valueName, hiveRoot, wow64: false, detectionInfo: detectionInfo));
        }

        private IEnumerable<string> GetValues(string valueName, string hiveRoot, bool wow64, UninstallKeyDetectionInfo detectionInfo)
        {
            return GetKeys(hiveRoot, wow64, detectionInfo)
                .Select(key => _registry.GetValue(key, valueName, null, wow64) as string).NonEmpty();
        }

        private Maybe<string> GetUninstallKey(UninstallKeyDetectionInfo detectionInfo)
        {
            return GetKeys(LocalMachineHive, detectionInfo).FirstOrNone();
        }

        private IEnumerable<string> GetKeys(string hiveRoot, UninstallKeyDetectionInfo detectionInfo)
        {
            return GetKeys(hiveRoot, wow64: true, detectionInfo: detectionInfo)
                .Concat(GetKeys(hiveRoot, wow64: false, detectionInfo: detectionInfo));
        }

        private IEnumerable<string> GetKeys(string hiveRoot, bool wow64, UninstallKeyDetectionInfo detectionInfo)
        {
            var uninstallPath = string.Concat(hiveRoot, @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            var matcher = new RegistryKeyMatcher(_registry, detectionInfo, wow64);
            // Each subkey name is appended, after a backslash, to the full Uninstall path
            // including the hive name, and that full path is what the matcher and GetValue
            // receive.
            return _registry.GetSubKeyNames(null, uninstallPath, wow64).Select(key => uninstallPath + @"\" + key)
                .Where(key => matcher.IsMatch(key));
        }
    }
}
