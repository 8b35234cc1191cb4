using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Licensing
{
    /// <summary>
    /// The license history stores the last entries of a license that was used.
    /// </summary>
    public interface IReadonlyLicenseHistoryStorage
    {
        /// <summary>
        /// None when no license of this type has been recorded.
        /// </summary>
        Maybe<LicenseEntry> GetLastLicense(LicenseType type);
    }
}
