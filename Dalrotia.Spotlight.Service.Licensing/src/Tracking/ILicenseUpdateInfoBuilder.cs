/*
 * Builds a LicenseUpdateInfo from the previous and the new license mapping collections.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    internal interface ILicenseUpdateInfoBuilder
    {
        LicenseUpdateInfo Build(ICollection<LicenseMapping> previousMappings, ICollection<LicenseMapping> newMappings);
    }
}
