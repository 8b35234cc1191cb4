/*
 * Reduces many trade compliance statuses to one by picking the most restrictive. Blocked outranks
 * Unknown, which outranks Allowed, and an empty input counts as Unknown.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using DynamicData;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(IStatusAggregationStrategy))]
    internal sealed class StatusAggregationStrategy : IStatusAggregationStrategy
    {
        private readonly PriorityComparer _priorityComparer = new PriorityComparer();


        public TradeComplianceStatus GetOverallStatus(IEnumerable<TradeComplianceStatus> statuses)
        {
            // Sorting by priority and taking the first gives the status with the lowest position
            // in Priorities. For example, {Allowed, Unknown} gives Unknown and {Allowed, Blocked,
            // Unknown} gives Blocked.
            return statuses
                .DefaultIfEmpty(TradeComplianceStatus.Unknown)
                .OrderBy(x => x, _priorityComparer)
                .First();
        }


        private sealed class PriorityComparer : IComparer<TradeComplianceStatus>
        {
            private static readonly TradeComplianceStatus[] Priorities =
            {
                TradeComplianceStatus.Blocked,
                TradeComplianceStatus.Unknown,
                TradeComplianceStatus.Allowed
            };


            public int Compare(TradeComplianceStatus x, TradeComplianceStatus y)
            {
                // The result is the difference of the two positions in Priorities; a negative
                // result orders x first.
                return Priorities.IndexOf(x) - Priorities.IndexOf(y);
            }
        }
    }
}
