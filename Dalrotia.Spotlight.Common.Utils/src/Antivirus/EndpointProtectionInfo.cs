using System;
using System.IO;
using System.Text.RegularExpressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Uninstall;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Antivirus
{
    /// <summary>
    /// The Endpoint Protection SDK as the machine's uninstall list shows it: ours where it is
    /// installed in the company's SDK folder, a third party's where it is installed elsewhere. Read
    /// on each call, so an SDK installed or removed while the service runs is seen. The service
    /// registers it itself before the exports, which keep that registration.
    /// </summary>
    [ExportEx(typeof(IEndpointProtectionInfo), IfAlreadyExported.Keep)]
    public class EndpointProtectionInfo : IEndpointProtectionInfo
    {
        private static readonly string SdkFolder = Path.Combine("Dalrotia", "Endpoint Protection SDK");
        private const string FirewallToolsFileName = "firewall.tools.exe";

        private static readonly UninstallKeyDetectionInfo DetectionInfo =
            new UninstallKeyDetectionInfo("DisplayName", new Regex("^Endpoint Protection SDK"));

        private readonly IUninstallInfo _uninstallInfo;

        public EndpointProtectionInfo(IUninstallInfo uninstallInfo)
        {
            _uninstallInfo = uninstallInfo;
        }

        public bool IsProtectionSdkInstalled => _uninstallInfo.Exists(DetectionInfo) && !IsThirdPartyProtectionSdkInstalled;

        /// <summary>
        /// An SDK whose install folder is known and is not the company's.
        /// </summary>
        public bool IsThirdPartyProtectionSdkInstalled => _uninstallInfo.GetInstallDirectory(DetectionInfo)
            .Select(directory => directory.IndexOf(SdkFolder, StringComparison.OrdinalIgnoreCase) < 0)
            .ValueOr(false);

        public string InstallPath => _uninstallInfo.GetInstallDirectory(DetectionInfo).ValueOr(string.Empty);

        /// <summary>
        /// The SDK brings its firewall tools.
        /// </summary>
        public bool IsFirewallSupported => IsProtectionSdkInstalled && File.Exists(Path.Combine(InstallPath, FirewallToolsFileName));

        /// <summary>
        /// The firewall of the 2025 SDKs and later.
        /// </summary>
        public bool IsChangingAutoAllowTrustedAppsSupported =>
            IsFirewallSupported && Version.Select(version => version >= EppFirst2025Version).ValueOr(false);

        public Maybe<Version> Version => _uninstallInfo.GetAppVersion(DetectionInfo)
            .Select(text => System.Version.TryParse(text, out var version) ? Maybe.Some(version) : Maybe<Version>.None);

        /// <summary>
        /// SDK versions count year and month in their third part (1.0.2304.691: April 2023).
        /// </summary>
        public Version EppFirst2025Version { get; } = new Version(1, 0, 2501, 0);
    }
}
