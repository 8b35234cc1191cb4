/*
 * Records an update of license mappings, given the previous and the new collections.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    internal interface ILicenseUpdateTracker
    {
        void TrackLicenseUpdate(ICollection<LicenseMapping> previousMappings, ICollection<LicenseMapping> newMappings);
    }
}
