/*
 * Supplies a default ScanConfiguration and builds one from the current endpoint protection scan
 * arguments. Callers without arguments can use DefaultConfiguration, while per-scan settings go
 * through BuildConfiguration.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    internal interface IScanConfigurationStorage
    {
        ScanConfiguration DefaultConfiguration { get; }

        ScanConfiguration BuildConfiguration(
            EndpointProtectionScanArgs currentScanParameters
        );
    }
}
