/*
 * T appears in no member, so it only tells implementations apart by type. Because T is
 * contravariant, a provider for a base strategy type is assignable where one for a derived
 * strategy type is asked for.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ILicenseEvaluationProvider<in T> where T : IPaidLicenseRetrievalStrategy
    {
        Maybe<LicenseInformation> GetLicenseToEvaluate();
    }
}
