/*
 * Scanner statistics with the count and size of all found items and of the checked ones, plus
 * progress as a double.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class ScannerStatisticsResponse : DefaultResponse
    {
        public long TotalFoundItems { get; set; }
        public long TotalFoundSize { get; set; }

        public long CheckedFoundItems { get; set; }
        public long CheckedFoundSize { get; set; }

        public double Progress { get; set; }
    }
}
