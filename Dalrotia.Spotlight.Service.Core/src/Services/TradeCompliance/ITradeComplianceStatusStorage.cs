/*
 * Stores and returns a single trade compliance status value.
 */
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    interface ITradeComplianceStatusStorage
    {
        void SetStatus(TradeComplianceStatus status);
        TradeComplianceStatus GetStatus();
    }
}
