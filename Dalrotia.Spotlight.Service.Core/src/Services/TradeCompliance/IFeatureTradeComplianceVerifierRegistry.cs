/*
 * Registers trade compliance verifiers under feature names. It also inherits the status provider
 * contract from its base interface.
 */
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    public interface IFeatureTradeComplianceVerifierRegistry : IFeatureTradeComplianceStatusProvider
    {
        void AddVerifier(string featureName, ITradeComplianceVerifier verifier);
    }
}
