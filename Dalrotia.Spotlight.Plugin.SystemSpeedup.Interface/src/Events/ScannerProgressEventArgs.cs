/*
 * Event payload for the scanner. It is a DefaultMessage that holds a status, a progress value, and
 * the count and size of all found items and of the selected ones, like the Total and Checked pairs
 * in ScannerStatisticsResponse.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events
{
    [Serializable]
    public class ScannerProgressEventArgs : DefaultMessage
    {
        public EResponse Status { get; set; }

        public long TotalCount { get; set; }
        public long SelectedCount { get; set; }
        public long TotalSize { get; set; }
        public long SelectedSize { get; set; }
        public double Progress { get; set; }
    }
}
