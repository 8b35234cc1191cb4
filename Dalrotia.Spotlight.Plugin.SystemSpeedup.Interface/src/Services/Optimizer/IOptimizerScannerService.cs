/*
 * Declares the scanner contract on top of IScannerServiceEvents, combining read-only properties
 * for the cleaner name, a speed index and a busy flag with start, cancel and statistics calls.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    public interface IOptimizerScannerService : IScannerServiceEvents
    {
        CleanerName CleanerName { get; }

        /// <summary>
        /// SpeedIndex is unsigned, so it can never be negative.
        /// </summary>
        uint SpeedIndex { get; }

        bool IsScanBusy { get; }

        DefaultResponse StartScan(ScannerStartScanArgs args);

        DefaultResponse CancelScan();

        ScannerStatisticsResponse GetStatistics();
    }
}
