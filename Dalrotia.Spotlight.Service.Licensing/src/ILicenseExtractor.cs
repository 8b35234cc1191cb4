/*
 * Picks one LicenseInformation out of a sequence of license mappings, either the main license or
 * the license for a given Product.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;

namespace Dalrotia.Spotlight.Service.Licensing
{
    /// <summary>
    /// Implements logic for getting a certain LicenseInformation
    /// </summary>
    internal interface ILicenseExtractor
    {
        LicenseInformation ExtractMainLicense(IEnumerable<LicenseMapping> licenseMappings);
        LicenseInformation ExtractLicense(Product product, IEnumerable<LicenseMapping> licenseMappings);
    }
}
