using System;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    /// <summary>
    /// Call InitEppProductInformation before reading the version properties.
    /// </summary>
    public interface IAntivirusProductInformation
    {
        // Initialization method to retrieve product information
        void InitEppProductInformation();

        // Get SDK version
        Version SdkVersion { get; }

        // Get engine version
        Version EngineVersion { get; }

        // Get VDF version
        Version VdfVersion { get; }
    }
}
