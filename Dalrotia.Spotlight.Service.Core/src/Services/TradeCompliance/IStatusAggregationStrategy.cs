/*
 * Combines any number of trade compliance statuses into one overall status.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    interface IStatusAggregationStrategy
    {
        TradeComplianceStatus GetOverallStatus(IEnumerable<TradeComplianceStatus> statuses);
    }
}
