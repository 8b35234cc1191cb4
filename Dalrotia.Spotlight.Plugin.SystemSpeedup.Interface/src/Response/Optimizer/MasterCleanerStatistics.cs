/*
 * Cleaner statistics: the progress, plus the number and size of the items.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class MasterCleanerStatistics
    {
        public double Progress { get; set; }
        public long Items { get; set; }
        public long Size { get; set; }
    }
}
