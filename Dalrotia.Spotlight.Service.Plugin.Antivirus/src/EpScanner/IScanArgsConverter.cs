/*
 * Converts AntivirusScanArgs into EndpointProtectionScanArgs for the endpoint protection layer.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    public interface IScanArgsConverter
    {
        EndpointProtectionScanArgs Convert(AntivirusScanArgs args);
    }
}
