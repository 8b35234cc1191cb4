/*
 * Event payload for the cleaner. It is a DefaultMessage that holds a response status and two pairs
 * of counters: the total repaired items and their size, and the same two figures for checked
 * repair items.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    [Serializable]
    public class CleanerStatusEventArgs : DefaultMessage
    {
        public EResponse Status { get; set; }
        public long TotalRepairedItems { get; set; }
        public long TotalRepairedSize { get; set; }
        public long CheckedRepairItems { get; set; }
        public long CheckedRepairSize { get; set; }
    }
}
