/*
 * Repair status with the total repaired items and size, and the same two figures for checked
 * repair items, matching the counters in CleanerStatusEventArgs.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class RepairStatusResponse : DefaultResponse
    {
        public long TotalRepairedItems { get; set; }
        public long TotalRepairedSize { get; set; }

        public long CheckedRepairItems { get; set; }
        public long CheckedRepairSize { get; set; }
    }
}
