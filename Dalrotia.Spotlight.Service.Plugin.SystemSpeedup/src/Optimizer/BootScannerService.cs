/*
 * Wraps a boot-scan host so it can run as one of the optimizer's scanners, exported under the
 * BootScanner cleaner name. StartScan refuses with Busy while the host reports InProgress.
 * Otherwise it subscribes to the host's Finished event, raises a Started state and hands the
 * session to the host's Analyze call. When the host finishes, OnScanFinished reads the host status
 * once, reports counts and progress through ProgressChanged and then raises Completed through
 * NewState. The busy check, statistics and finish handler each query the host's status afresh
 * instead of caching it, and sizes are always reported as zero.
 */
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    [ExportEx(CleanerName.BootScanner, typeof(IOptimizerScannerService))]
    public class BootScannerService : IOptimizerScannerService, IScannerServiceEvents
    {
        private readonly IBootScanServiceHost _bootScanService;
        private readonly ILogger _logger = LoggerFactory.GetLogger<BootScannerService>();

        public BootScannerService(IBootScanServiceHost bootScanService)
        {
            _bootScanService = bootScanService;
        }

        public CleanerName CleanerName => CleanerName.BootScanner;

        public uint SpeedIndex => 10;
        /// <summary>
        /// Busy only when the host returns a status whose Response is InProgress. A null status
        /// counts as idle, so StartScan may proceed and CancelScan refuses.
        /// </summary>
        public bool IsScanBusy
        {
            get
            {
                BootScanGetStatusResponse bootScanGetStatus = _bootScanService.GetStatus();
                if (bootScanGetStatus == null)
                {
                    return false;
                }
                return (bootScanGetStatus.Response == EResponse.InProgress);
            }
        }

        public event ScannerProgressEventHandler ProgressChanged;
        public event ScannerNewStateEventHandler NewState;

        /// <summary>
        /// Turns a null status into a zero count and zero progress but still returns the null, so
        /// callers decide for themselves whether to report anything.
        /// </summary>
        private BootScanGetStatusResponse BootScanServiceGetStatus(out long itemsCount, out double progress)
        {
            BootScanGetStatusResponse result = _bootScanService.GetStatus();
            itemsCount = result?.UnoptimizedSafeItemsCount ?? 0;
            progress = result?.Progress ?? 0;
            return result;
        }

        public DefaultResponse StartScan(ScannerStartScanArgs args)
        {
            if (IsScanBusy)
            {
                return new DefaultResponse
                {
                    Response = EResponse.Busy
                };
            }

            // Removing before adding keeps a single subscription of this instance across repeated
            // starts. Without it, each StartScan would add another handler and Completed would
            // fire once for every earlier start.
            _bootScanService.Finished -= OnScanFinished;
            _bootScanService.Finished += OnScanFinished;          

            // Started is raised before Analyze is called, so listeners see it whatever response
            // Analyze then returns.
            NewState?.Invoke(this, new ScannerProgressEventArgs { Status = EResponse.Started });
            return _bootScanService.Analyze(new BootScanAnalyzeArgs
            {
                SessionId = args.SessionId,
                ForceProtection = false,
                FromBootWatch = false
            });
        }

        /// <summary>
        /// Cancelling is only attempted while the host reports InProgress. Otherwise the host is
        /// not contacted and the caller gets Unknown.
        /// </summary>
        public DefaultResponse CancelScan()
        {
            if (!IsScanBusy)
            {
                _logger.Error("Cannot cancel boot scan. No scan is running");
                return new DefaultResponse { Response = EResponse.Unknown };
            }

            NewState?.Invoke(this, new ScannerProgressEventArgs { Status = EResponse.Cancelling });
            return _bootScanService.Cancel();
        }

        private void OnScanFinished(bool cancelled)
        {
            // The progress event depends on a non-null status, but Completed below is raised
            // either way.
            BootScanGetStatusResponse result = BootScanServiceGetStatus(out var itemsCount, out var progress);
            if (result != null)
            {
                // Every unoptimized item is reported as selected, so the total and selected counts
                // are equal, and both sizes are fixed at zero.
                ProgressChanged?.Invoke(this, new ScannerProgressEventArgs
                {
                    TotalSize = 0,
                    SelectedSize = 0,
                    TotalCount = itemsCount,
                    SelectedCount = itemsCount,
                    Progress = progress
                });
            }

            NewState?.Invoke(this, new ScannerProgressEventArgs { Status = EResponse.Completed });
        }

        public ScannerStatisticsResponse GetStatistics()
        {
            BootScanGetStatusResponse bootScanServiceStatus = BootScanServiceGetStatus(out var itemsCount, out var progress);
            // A null status maps to a response of Unknown with the other fields left at their
            // defaults.
            return bootScanServiceStatus != null ? new ScannerStatisticsResponse
            {
                Response = bootScanServiceStatus.Response,
                TotalFoundSize = 0,
                CheckedFoundSize = 0,
                TotalFoundItems = itemsCount,
                CheckedFoundItems = itemsCount,
                Progress = progress
            } : new ScannerStatisticsResponse { Response = EResponse.Unknown };
        }
    }
}
