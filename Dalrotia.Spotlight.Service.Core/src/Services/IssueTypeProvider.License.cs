using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    public partial class IssueTypeProvider
    {
        /// <summary>
        /// No licence takes an issue type away from the scan: every licence scans all types, and
        /// what a free licence may see or fix is limited by the scanners' free details instead.
        /// </summary>
        private static IEnumerable<IssueType> GetIssueTypesExcludedByLicense(LicenseInformation license)
        {
            return Enumerable.Empty<IssueType>();
        }
    }
}
