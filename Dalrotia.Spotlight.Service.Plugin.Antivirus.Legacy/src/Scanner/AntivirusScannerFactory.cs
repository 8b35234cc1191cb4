/*
 * Exported to DryIoc as ILegacyAntivirusScannerFactory, it keeps the four dependencies given to
 * its constructor and passes them into each scanner it creates. Every scanner from one factory
 * therefore shares the same filewalker, profile writer and file system backend.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy.Scanner
{
    [ExportEx(typeof(ILegacyAntivirusScannerFactory))]
    public class AntivirusScannerFactory : ILegacyAntivirusScannerFactory
    {
        private readonly ILukeFilewalker _lukeFilewalker;
        private readonly ITelemetryServiceHost _telemetryService;
        private readonly ICustomScanConfig _customScanConfig;
        private readonly IFileSystemBackend _fileSystemBackend;

        public AntivirusScannerFactory(
            ILukeFilewalker lukeFilewalker,
            ITelemetryServiceHost telemetryService,
            ICustomScanConfig customScanConfig,
            IFileSystemBackend fileSystemBackend)
        {
            _lukeFilewalker = lukeFilewalker;
            _telemetryService = telemetryService;
            _customScanConfig = customScanConfig;
            _fileSystemBackend = fileSystemBackend;
        }

        public IAntivirusScanner Create()
        {
            // Each call returns a new instance, so handlers subscribed to one scanner's events do
            // not see scans started on another.
            return new AntivirusScanner(
                _lukeFilewalker, 
                _telemetryService, 
                _customScanConfig,
                _fileSystemBackend);
        }
    }
}
