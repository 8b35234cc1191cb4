namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Interface
{
    using System.Collections.Generic;

    public interface IUserActivityPayloadProvider
    {
        (PayloadSection, IReadOnlyDictionary<string, object>) GetProperties();
    }

    /// <summary>
    /// The numbers are explicit, so each section keeps its value even if members are reordered.
    /// </summary>
    public enum PayloadSection
    {
        Client = 0,
        Network = 1,
        SmartScanResult = 2,
        License = 3,
        /// <summary>
        /// The VPN plug-in's name for the network section, where its status and masked address go.
        /// </summary>
        Device = Network,
        /// <summary>
        /// The NCP plug-in's names for the smart scan result section.
        /// </summary>
        SmartScan = SmartScanResult,
        Scan = SmartScanResult
    }
}
