/*
 * Records a not-compliant result for the named verifier.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    public interface ITradeComplianceTracker
    {
        void TrackNotCompliant(string verifierName);
    }
}
