/*
 * Resolves the install location of an external executable from a registry value and launches it,
 * showing an error dialog when the launch result is nonzero. The path is built once, on the first
 * read of InstallPath or IsInstalled, and then cached. The module registers this class as a
 * singleton, so every caller shares that cached path.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal
{
    internal sealed class PrivacyPalApp : IPrivacyPalApp
    {
        private const string Executable = "Dalrotia.PrivacyPal.UI.Application.exe";
        private readonly IRegistryServiceBase _registry;
        private readonly IMessageBox _messageBox;
        private readonly IFileSystemBackend _fileSystem;
        private readonly Lazy<string> _installPath;

        public PrivacyPalApp(IRegistryServiceBase registry, IMessageBox messageBox, IFileSystemBackend fileSystem)
        {
            _registry = registry;
            _messageBox = messageBox;
            _fileSystem = fileSystem;
            // Lazy defers the registry read until the path is first needed. Later changes to the
            // registry value are not picked up.
            _installPath = new Lazy<string>(GetInstallPath);
        }

        public bool IsInstalled => _fileSystem.FileExists(InstallPath);

        public string InstallPath => _installPath.Value;


        public void Start(string parameter)
        {
            var result = ExternalApps.StartExternalApp(InstallPath, parameter);
            // Any nonzero value from StartExternalApp counts as a failed launch.
            if (result != 0)
            {
                _messageBox.ShowError(Strings.LaunchErrorMessage, Strings.LaunchErrorTitle);
            }
        }

        /// <summary>
        ///     Returns the complete path of the executable.
        /// </summary>
        private string GetInstallPath()
        {
            const string registryLocationForPrivacyPal32Bits = @"HKEY_LOCAL_MACHINE\SOFTWARE\Dalrotia\PrivacyPal";

            var result32Bits = _registry.GetValue(new RegistryValueArgs
            {
                Key = registryLocationForPrivacyPal32Bits,
                ValueName = "InstallLocation"
            });

            // If the value is absent, combining with an empty string yields only the bare
            // executable name, a relative path. If Data holds a non-string, the cast throws
            // InvalidCastException.
            return System.IO.Path.Combine(result32Bits.ContainsValue ? (string)result32Bits.Data : string.Empty, Executable);
        }
    }
}
