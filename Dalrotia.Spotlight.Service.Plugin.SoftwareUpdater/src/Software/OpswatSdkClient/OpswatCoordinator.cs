/*
 * Runs at most one scan or update at a time and keeps the latest status and the latest successful
 * scan result. An Initiate call claims a shared busy flag atomically, starts the work on a
 * thread-pool thread and returns at once. While running, the work reports progress and results
 * through FireStatusChanged, which stores the status and raises StatusChanged. It then clears the
 * flag and reports Idle. Queries just read the stored status and scan result, and failed scans
 * leave the stored result unchanged.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Dalrotia.Common.Guards;
    using Dalrotia.Functional;
    using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Common.Utils.Networking;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
    using DryIocAttributes;
    using Serilog;
    using ErrorInfo = Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts.ErrorInfo;

    [ExportEx(typeof(IOpswatCoordinator))]
    internal class OpswatCoordinator : IOpswatCoordinator
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpswatCoordinator>(Component.Service);
        private readonly IInternetConnectionMonitor _connectionMonitor;
        private readonly IOpswatScanner _scanner;
        private readonly IOpswatUpdater _updater;
        private readonly IOpswatLocalCacheInvalidator _localCacheInvalidator;
        private readonly IUpdateOnRebootCache _updateOnRebootCache;
        private readonly ITaskRunner _taskRunner;
        private readonly IClock _clock;

        /// <summary>
        /// GetStatus answers Idle before any operation has run.
        /// </summary>
        private Status _lastStatus = Status.Idle();
        private ScanResult _lastScanResult;
        /// <summary>
        /// 0 means free and 1 means busy; the value is changed only through Interlocked, and scans
        /// and updates share it.
        /// </summary>
        private int _isInProgress;

        public OpswatCoordinator(
            IInternetConnectionMonitor connectionMonitor,
            IOpswatScanner scanner,
            IOpswatUpdater updater,
            IOpswatLocalCacheInvalidator localCacheInvalidator,
            IUpdateOnRebootCache updateOnRebootCache,
            ITaskRunner taskRunner,
            IClock clock)
        {
            _connectionMonitor = connectionMonitor;
            _scanner = scanner;
            _updater = updater;
            _localCacheInvalidator = localCacheInvalidator;
            _updateOnRebootCache = updateOnRebootCache;
            _taskRunner = taskRunner;
            _clock = clock;
        }

        public event EventHandler<Status> StatusChanged;

        public bool IsBusy => _isInProgress == 1;

        public bool InitiateScan(TimeSpan timeout)
        {
            // Only the caller that swaps 0 to 1 goes on; a second caller, even one asking for the
            // other kind of operation, gets false.
            if (Interlocked.CompareExchange(ref _isInProgress, 1, 0) != 0)
            {
                return false;
            }

            // Cache invalidation runs on the caller's thread before the background scan starts.
            _localCacheInvalidator.InvalidateIfOutdated();
            _taskRunner.StartOnThreadPoolThread(() => ScanAsync(timeout));
            return true;
        }

        public bool InitiateUpdate(ProductIdentifier product)
        {
            if (Interlocked.CompareExchange(ref _isInProgress, 1, 0) != 0)
            {
                return false;
            }

            _taskRunner.StartOnThreadPoolThread(() => PerformUpdate(product));
            return true;
        }

        public Maybe<ScanResult> GetLastScanResult()
        {
            // This returns the last successful scan, which can be older than the most recent
            // attempt.
            return _lastScanResult;
        }

        public Status GetStatus()
        {
            return _lastStatus;
        }

        private async Task ScanAsync(TimeSpan timeout)
        {
            _logger.Information("Starting scan...");
            // A progress value of 0 is sent first, so listeners see the Scanning status before any
            // scanner callback.
            OnScanProgressChanged(0);

            // If the monitor does not report a connection, the scanner is never called and an
            // InternetConnectionIsNotAvailable error is reported instead.
            var scanResult = _connectionMonitor.IsConnectedToInternet.ValueOrDefault()
                ? await _scanner.ScanAsync(OnScanProgressChanged, timeout)
                : Result<FoundProductsResult, OpswatSdkError>.Error(new OpswatSdkError(ReturnCode.InternetConnectionIsNotAvailable, "Internet connection is not available"));
            var result = scanResult.Match(
                ProcessFoundProducts,
                ProcessError);

            // Failed scans still send ScanFinished but do not replace the stored result.
            if (result.StateCode == ResultStateCode.Success)
            {
                _lastScanResult = result;
            }

            _logger.Information("Scan completed. StateCode is {StateCode}", result.StateCode);
            // ScanFinished is sent before Idle, so listeners see the result first; ResetIdle frees
            // the flag before sending Idle, so a listener reacting to Idle can start a new
            // operation.
            FireStatusChanged(Status.ScanFinished(result));
            ResetIdle();
        }

        /// <summary>
        /// Runs synchronously on the pool thread, and the update's progress is reported only as 0.
        /// </summary>
        private void PerformUpdate(ProductIdentifier product)
        {
            _logger.Information("Starting update for product {Product}...", product);
            OnUpdateProgressChanged(product, 0);

            var updateResult = _updater.Update(product);
            // A success marks RestartRequired only for UpdateOutcome.RestartRequired. An error
            // sets it only for CannotTerminateProduct, and the nested SDK error list is filled
            // only when error.SdkError is present.
            var result = updateResult.Match(
                success => new UpdateResult
                {
                    StateCode = ResultStateCode.Success,
                    Product = product,
                    RestartRequired = success == UpdateOutcome.RestartRequired,
                    FinishedTimeStamp = _clock.OffsetUtcNow
                },
                error => new UpdateResult
                {
                    Product = product,
                    StateCode = ResultStateCode.Error,
                    Error = new ErrorInfo
                    {
                        Code = (int)error.Code,
                        Message = GetErrorMessage(error.Code),
                        Errors = error.SdkError != null
                            ? new System.Collections.Generic.List<ErrorInfo>
                            {
                                GetErrorInfo(error.SdkError)
                            }
                            : null
                    },
                    RestartRequired = error.Code == ErrorCode.CannotTerminateProduct,
                    FinishedTimeStamp = _clock.OffsetUtcNow
                });
            _logger.Information("Update completed for product {Product}. StateCode is {StateCode}", product, result.StateCode);

            // The same finished-then-idle order is used as for scans.
            FireStatusChanged(Status.UpdateFinished(result));
            ResetIdle();
        }

        /// <summary>
        /// The flag is cleared before Idle is sent, so IsBusy is already false when listeners see
        /// Idle.
        /// </summary>
        private void ResetIdle()
        {
            Interlocked.Exchange(ref _isInProgress, 0);
            FireStatusChanged(Status.Idle());
        }

        private ScanResult ProcessFoundProducts(FoundProductsResult detectedProducts)
        {
            // The scanner can succeed overall while one product lookup hit a no-internet error. If
            // any error has that code, the whole scan is reported as failed, so it is not stored
            // as the last result.
            var noInternetError = detectedProducts.EncounteredErrors.FirstOrDefault(error => error.Code == ReturnCode.InternetConnectionIsNotAvailable);
            if (noInternetError != null)
            {
                return ProcessError(noInternetError);
            }

            return new ScanResult
            {
                StateCode = ResultStateCode.Success,
                FoundProducts = detectedProducts.SupportedProducts,
                UnsupportedProducts = detectedProducts.UnsupportedProducts,
                RestartRequired = _updateOnRebootCache.ContainsAny(detectedProducts.SupportedProducts.Keys),
                FinishedTimeStamp = _clock.OffsetUtcNow
            };
        }

        private ScanResult ProcessError(OpswatSdkError error)
        {
            return new ScanResult
            {
                StateCode = ResultStateCode.Error,
                FinishedTimeStamp = _clock.OffsetUtcNow,
                Error = new ErrorInfo { Code = (int)error.Code, Message = "Failed to perform scan" }
            };
        }

        private void OnScanProgressChanged(int progress)
        {
            FireStatusChanged(Status.Scanning(new ScanProgress { Value = progress }));
        }

        private void OnUpdateProgressChanged(ProductIdentifier product, int progress)
        {
            FireStatusChanged(Status.Updating(new UpdateProgress { Product = product, Value = progress }));
        }

        private void FireStatusChanged(Status status)
        {
            // The status is stored before handlers run, so a handler that calls GetStatus sees the
            // new value.
            _lastStatus = status;
            StatusChanged?.Invoke(this, status);
        }

        private static ErrorInfo GetErrorInfo(OpswatSdkError error)
        {
            return new ErrorInfo { Code = (int)error.Code, Message = error.Description };
        }

        /// <summary>
        /// Codes not listed here, including CannotTerminateProduct, fall through to "Generic
        /// error".
        /// </summary>
        private static string GetErrorMessage(ErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ErrorCode.InvalidProduct:
                    return "Invalid product identifier";

                case ErrorCode.FetchUpdatesError:
                    return "No update is available";

                case ErrorCode.InstallationFailed:
                    return "Installation failed";

                default:
                    return "Generic error";
            }
        }
    }
}
