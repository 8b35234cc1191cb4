using System;
using System.IO;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Installer
{
    /// <summary>
    /// Writes the endpoint protection installer's configuration into the product's temp folder: the
    /// licence file the product ships for the toolkit.
    /// </summary>
    [ExportEx(typeof(IInstallerConfigurationFactory))]
    internal sealed class InstallerConfigurationFactory : IInstallerConfigurationFactory
    {
        private readonly string _licenseFilePath = Path.Combine(ProductDefinitions.ProductFolder, "EndpointProtectionSdk", "EndpointProtectionSDK.lic");
        private readonly IFileSystemBackend _fileSystem;

        public InstallerConfigurationFactory(IFileSystemBackend fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public IInstallerConfiguration Create()
        {
            if (!_fileSystem.DirectoryExists(ProductDefinitions.TempFilePath))
            {
                _fileSystem.CreateDirectory(ProductDefinitions.TempFilePath);
            }

            var path = Path.Combine(ProductDefinitions.TempFilePath, Guid.NewGuid() + ".cfg");
            _fileSystem.WriteAllText(path, $"[License]{Environment.NewLine}Path={_licenseFilePath}{Environment.NewLine}");
            return new InstallerConfiguration(path, _fileSystem);
        }

        private sealed class InstallerConfiguration : IInstallerConfiguration
        {
            private readonly IFileSystemBackend _fileSystem;

            public InstallerConfiguration(string path, IFileSystemBackend fileSystem)
            {
                Path = path;
                _fileSystem = fileSystem;
            }

            public string Path { get; }

            public void Dispose()
            {
                _fileSystem.DeleteFile(Path);
            }
        }
    }
}
