/*
 * Records one boot by Id and date, with its boot time as an unsigned number, whether it was
 * optimized and a BootTimeReason.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems
{
    public class BootTimeItem
    {
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public uint BootTime { get; set; }

        public bool Optimized { get; set; }

        public BootTimeReason Reason { get; set; }
    }
}
