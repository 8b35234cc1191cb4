/*
 * Scanner statistics: overall progress plus a list of MasterScannerDetail entries, each pairing a
 * MasterServiceScanner with one long value.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public class MasterScannerDetail
    {
        public MasterServiceScanner Scanner { get; set; }
        public long Value { get; set; }
    }

    [Serializable]
    public class MasterScannerStatistics
    {
        public double Progress { get; set; }
        public List<MasterScannerDetail> Statistics { get; set; }
    }
}
