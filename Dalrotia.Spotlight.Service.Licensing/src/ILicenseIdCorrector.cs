using System.Collections.Generic;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Licensing
{
    /// <summary>
    /// Cached license information coming from a V1 license backend needs to be fed through this
    /// formatter.
    /// </summary>
    public interface ILicenseIdCorrector
    {
        /// <summary>
        /// Returns the licenses with their ids adjusted; used by the migration before building
        /// mappings.
        /// </summary>
        IEnumerable<Resource<LicenseInformation>> CorrectLicenseId(IEnumerable<Resource<LicenseInformation>> licenses);
    }
}
