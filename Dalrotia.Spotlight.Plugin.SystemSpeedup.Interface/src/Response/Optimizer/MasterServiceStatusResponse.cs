/*
 * Lists the scanners with fixed values from 0 to 7, and defines a status response whose Statistics
 * can be of any type T, such as MasterScannerStatistics or MasterCleanerStatistics.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer
{
    [Serializable]
    public enum MasterServiceScanner
    {
        PcIssues = 0,
        JunkFiles = 1,
        MoreSpace = 2,
        BootOptimization = 3,
        SystemCleaner = 4,
        PrivacyCleaner = 5,
        BootTimeOptimizer = 6,
        Junk = 7
    }

    [Serializable]
    public class MasterServiceStatusResponse<T> : DefaultResponse
    {
        public T Statistics { get; set; }
    }
}
