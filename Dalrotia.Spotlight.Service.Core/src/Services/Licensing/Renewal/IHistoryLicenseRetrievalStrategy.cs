using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    /// <summary>
    /// The last paid licence as the licence history knows it.
    /// </summary>
    public interface IHistoryLicenseRetrievalStrategy : IPaidLicenseRetrievalStrategy
    {
    }
}
