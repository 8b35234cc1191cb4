using System.IO;
using System.Text.RegularExpressions;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Antivirus
{
    /// <summary>
    /// Finds the scanner in the install folder of the older antivirus product, which is recognised
    /// by the display name of its uninstall entry (the names the service's antivirus info provider
    /// detects).
    /// </summary>
    [ExportEx(typeof(IScanUtils))]
    internal sealed class ScanUtils : IScanUtils
    {
        private const string AvScanFileName = "avscan.exe";

        private static readonly UninstallKeyDetectionInfo AntivirusDetectionInfo = new UninstallKeyDetectionInfo("DisplayName",
            new Regex("^(Dalrotia (Free Antivirus|Professional Security|Antivirus)|Antivirus Pro)$"));

        private readonly IUninstallInfo _uninstallInfo;
        private readonly IFileSystemBackend _fileSystem;

        public ScanUtils(IUninstallInfo uninstallInfo, IFileSystemBackend fileSystem)
        {
            _uninstallInfo = uninstallInfo;
            _fileSystem = fileSystem;
        }

        public bool IsAvScanInstalled()
        {
            var path = GetAntivirusScanPath();
            return !string.IsNullOrEmpty(path) && _fileSystem.FileExists(path);
        }

        public string GetAntivirusScanPath()
        {
            return _uninstallInfo.GetInstallDirectory(AntivirusDetectionInfo)
                .Select(directory => Path.Combine(directory, AvScanFileName))
                .ValueOr(string.Empty);
        }
    }
}
