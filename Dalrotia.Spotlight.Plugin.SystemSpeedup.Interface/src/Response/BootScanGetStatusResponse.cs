/*
 * Boot scan status: the count of unoptimized items, in total and as a safe subset, plus the scan
 * progress.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response
{
    [Serializable]
    public class BootScanGetStatusResponse : DefaultResponse
    {
        public long UnoptimizedTotalItemsCount { get; set; }
        public long UnoptimizedSafeItemsCount { get; set; }
        public double Progress { get; set; }
    }
}
