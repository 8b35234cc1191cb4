/*
 * Records which verifier names have been reported; Clear resets those records.
 */
namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    public interface ITradeComplianceReportStorage
    {
        bool WasReported(string verifierName);
        void SetReported(string verifierName);
        void Clear();
    }
}
