/*
 * Connects a software update client to the rest of the service: it starts scans on thread-pool
 * threads, turns the client's status changes into scan, progress and per-product update events,
 * and queues product updates. The shared state is a cached product dictionary built from the last
 * scan result. Scan results replace it, and every per-product state change goes through the
 * product reducer inside a compare-and-swap retry loop. The source of a started scan is kept as an
 * int until that scan finishes; if it was an automatically scheduled scan, outdated products are
 * queued when auto-update is enabled. Update queue failures and loss of the license feature lead
 * back into the same state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    /// <summary>
    /// Registers the class with DryIoc as the implementation of ISoftwareUpdaterFacade, so the
    /// container supplies the constructor arguments.
    /// </summary>
    [ExportEx(typeof(ISoftwareUpdaterFacade))]
    internal sealed class SoftwareUpdaterFacade : ISoftwareUpdaterFacade
    {
        private readonly ISwuSpotlightClient _swuSpotlightClient;
        private readonly ITaskRunner _taskRunner;
        private readonly IProductReducer _productReducer;
        private readonly IUpdateQueue _updateQueue;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IOperationResultTracker _eventTracker;
        private readonly IAutoUpdateStateController _autoUpdateStateController;

        /// <summary>
        /// Status seen by the previous status event, starts null; each transition is computed
        /// against it.
        /// </summary>
        private Status _lastKnownStatus;
        /// <summary>
        /// OperationSource of the scan in flight, stored as int so Interlocked can act on it; 0
        /// serves as the empty value and is set back by OnScanFinished.
        /// </summary>
        private int _lastScanOperationSource;
        /// <summary>
        /// Products from the last scan with their workflow states; replaced whole, never mutated in
        /// place, so readers can hold a reference safely across a swap.
        /// </summary>
        private ProductDictionary _lastKnownProducts;

        public SoftwareUpdaterFacade(ISwuSpotlightClient swuSpotlightClient, ITaskRunner taskRunner,
            IProductReducer productReducer, ILicenseFeatureProvider licenseFeatureProvider,
            IOperationResultTracker eventTracker, IAutoUpdateStateController autoUpdateStateController,
            IUpdateQueue updateQueue)
        {
            _taskRunner = taskRunner;
            _swuSpotlightClient = swuSpotlightClient;
            _productReducer = productReducer;
            _licenseFeatureProvider = licenseFeatureProvider;
            _eventTracker = eventTracker;
            _autoUpdateStateController = autoUpdateStateController;
            // Handlers are attached here, so events can reach this object as soon as it is built.
            _licenseFeatureProvider.Updated += OnFeatureUpdated;

            _swuSpotlightClient.StatusChanged += OnStatusChanged;
            _swuSpotlightClient.LastUpdateAttemptTimestampChanged += OnLastUpdateAttemptTimestampChanged;

            _updateQueue = updateQueue;
            _updateQueue.UpdateFailed += OnUpdateFailed;
        }

        public event EventHandler<int> ScanProgressChanged;

        public event EventHandler<ScanState> ScanStateChanged;

        public event EventHandler<ScanFinishedEventArgs> ScanFinished;

        public event EventHandler<Dictionary<ProductIdentifier, AppWorkflowState>> UpdateStateChanged;

        public event EventHandler<UpdateFinishedEventArgs> UpdateFinished;

        public event EventHandler<UpdateAttempt> LastUpdateAttemptChanged;

        public Maybe<ScanState> GetScanState()
        {
            // Yields None when the client reports no status; otherwise maps the status to a scan
            // state.
            return _swuSpotlightClient.GetStatus().Select(status => status.ToScanState());
        }

        public Maybe<UpdateState> GetUpdateState()
        {
            return _swuSpotlightClient.GetStatus().Select(status => status.ToUpdateState());
        }

        public void StartScan(OperationSource source)
        {
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                Logger.Information("Initiating a new scan...");

                // A scan requested as AutoUserRequest is started with a 150 second grace period;
                // every other source passes zero.
                var gracePeriod = source == OperationSource.AutoUserRequest
                    ? TimeSpan.FromSeconds(150)
                    : TimeSpan.Zero;

                var result = _swuSpotlightClient.InitiateScan(gracePeriod);
                result.Match(isScanStarted =>
                {
                    Logger.Information("Scan has been started: {IsScanStarted}", isScanStarted);
                    if (isScanStarted)
                    {
                        // Records the source only if no other scan source is pending (value still
                        // 0), so a second start request does not overwrite the source of the
                        // running scan.
                        Interlocked.CompareExchange(ref _lastScanOperationSource, (int) source, 0);
                    }
                    else
                    {
                        // The client did not start a new scan, so the stored last result is read
                        // and published instead, on another pool thread.
                        _taskRunner.StartOnThreadPoolThread(ForceUpdateScanResults);
                    }
                }, () =>
                {
                    Logger.Warning("Initiating new scan failed.");
                    // None from InitiateScan means the request itself failed, reported as
                    // ScanState.Failed.
                    OnScanStateChanged(ScanState.Failed);
                });
            });
        }

        public void EnqueueUpdate(IEnumerable<ProductIdentifier> productIds, OperationSource source)
        {
            // Without the SoftwareUpdater license feature the request is dropped silently.
            if (!_licenseFeatureProvider.HasFeature(LicenseFeature.SoftwareUpdater))
                return;

            var products = productIds.ToArray();

            // Products are marked Queued before they reach the queue, so listeners see Queued
            // before any update state from the client.
            OnUpdateStateChanged(
                new HashSet<ProductIdentifier>(products), AppWorkflowState.Queued, ReducerStrategy.PriorityAndCancelOrRetryAware);

            _updateQueue.Enqueue(products.Select(id => new UpdateOperation(id, source)));
        }

        public void CancelQueuedUpdates()
        {
            // Queued operations are removed first; the cached states are then rolled back by what
            // each product was before being queued.
            _updateQueue.Clear();

            var products = _lastKnownProducts?.Values;
            if (products == null)
                return;

            // A product queued as a retry after failure goes back to Failed rather than Outdated.
            var productIdsToCancel = products
                .Where(p => p.State == AppWorkflowState.Queued && p.PreviousState == AppWorkflowState.Failed)
                .Select(p => p.Id).ToArray();

            var productIdsToReset = products.Where(p => p.State == AppWorkflowState.Queued && p.PreviousState != AppWorkflowState.Failed)
                .Select(p => p.Id).ToArray(); 

            if (productIdsToReset.Any())
            {
                OnUpdateStateChanged(new HashSet<ProductIdentifier>(productIdsToReset),
                    AppWorkflowState.Outdated, ReducerStrategy.PriorityAndCancelOrRetryAware);
            }

            if (productIdsToCancel.Any())
            {
                OnUpdateStateChanged(new HashSet<ProductIdentifier>(productIdsToCancel),
                    AppWorkflowState.Failed, ReducerStrategy.PriorityAware);
            }
        }

        public Maybe<UpdateAttempt> GetLastUpdateAttempt()
        {
            return _swuSpotlightClient.GetLastUpdateAttemptTimestamp().Select(x => new UpdateAttempt(x));
        }

        public Maybe<ScanResult> GetLastScanResult()
        {
            return _swuSpotlightClient.GetLastScanResult();
        }

        private void OnLastUpdateAttemptTimestampChanged(object sender, DateTimeOffset e)
        {
            LastUpdateAttemptChanged?.Invoke(sender, new UpdateAttempt(e));
        }

        private void ForceUpdateScanResults()
        {
            // The cache is dropped first, so until the stored result is read CancelQueuedUpdates
            // finds no products.
            _lastKnownProducts = null;
            // No stored result is reported as a failed scan.
            _swuSpotlightClient.GetLastScanResult().Match(OnScanFinished, () =>
            {
                OnScanStateChanged(ScanState.Failed);
            });
        }

        public ILogger Logger { get; set; } = LoggerFactory.GetLogger<SoftwareUpdaterFacade>(Component.Plugin);

        private void OnScanStateChanged(ScanState scanState)
        {
            ScanStateChanged?.Invoke(this, scanState);
        }
        
        private void OnUpdateFinished(UpdateFinishedEventArgs updateFinishedEventArgs)
        {
            UpdateFinished?.Invoke(this, updateFinishedEventArgs);
        }

        private void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            var newStatus = e.Status;
            var statusTransition = new SoftwareUpdaterStatusTransition(_lastKnownStatus, newStatus);

            // A null progress value is reported as 0.
            if (statusTransition.IsScanProgressUpdated)
            {
                var scanProgress = newStatus.ScanProgress.Value ?? 0;
                ScanProgressChanged?.Invoke(this, scanProgress);
                Logger.Debug("Scan progress changed to {ScanProgress}.", scanProgress);
            }
                
            if (statusTransition.IsScanFinished)
            {
                // The tracker must read the scan source before OnScanFinished resets it to 0.
                _eventTracker.ScanFinished(newStatus.ScanResult, (OperationSource) _lastScanOperationSource);
                OnScanFinished(newStatus.ScanResult);
                Logger.Information("Scan finished");
            }

            if (statusTransition.IsScanStateChanged)
            {
                var scanState = newStatus.ToScanState();
                ScanStateChanged?.Invoke(this, scanState);
                Logger.Information("Scan state changed to {ScanState}", scanState);
            }

            if (statusTransition.IsUpdateStateChanged)
            {
                var productId = newStatus.GetUpdateProductId();
                var appState = newStatus.ToAppWorkflowState();
                #pragma warning disable

                HandleUpdateStateChanged(productId, appState);

                #pragma warning restore
            }

            if (statusTransition.IsUpdateFinished)
            {
                var product = newStatus.GetUpdateProductId();
                // A finished update without a product ID cannot be matched to a product, so it is
                // only logged.
                if (product != null)
                {
                    HandleUpdateFinished(product, newStatus.UpdateResult);
                }
                else
                {
                    Logger.Error("Transitioned to IsUpdateFinished, but no updated product ID found");
                }
            }

            // Stores the new status only if no other handler replaced the old one in the meantime;
            // otherwise this status is dropped.
            Interlocked.CompareExchange(ref _lastKnownStatus, statusTransition.NewStatus, statusTransition.OldStatus);
        }
        
        private void OnUpdateFailed(object sender, UpdateFailedEventArgs e)
        {
            // A queued update the queue could not start is reported as a failed state and a
            // failed, no-restart result, the same path a client failure takes.
            Logger.Warning("Unable to start update for product: {ProductId}", e.ProductId);

            HandleUpdateStateChanged(e.ProductId, AppWorkflowState.Failed);
            HandleUpdateFinished(e.ProductId,
                new UpdateResult
                {
                    Product = e.ProductId,
                    StateCode = ResultStateCode.Failed,
                    RestartRequired = false
                }
            );
        }

        private void HandleUpdateStateChanged(ProductIdentifier product, AppWorkflowState appState)
        {
            // Single-product changes from the client use PriorityAware, unlike the
            // cancel/retry-aware strategy used for queueing.
            OnUpdateStateChanged(new [] {product}, appState, ReducerStrategy.PriorityAware);
            Logger.Information("{Product} state changed to {AppState}", product, appState);
        }
        
        private void HandleUpdateFinished(ProductIdentifier updatedProductId, UpdateResult updateResult)
        {
            // The product is null if it was not in the last scan result or if no scan result is
            // known. Both OnStatusChanged and OnUpdateFailed reach this line.
            var updatedProduct = _lastKnownProducts?.FirstOrDefault(p => p.Key.Equals(updatedProductId)).Value;
            // Removes the finished operation from the queue. The tracker is notified only if the
            // queue returns an operation, because its source is needed, and the product is known.
            var finishedUpdateOperation = _updateQueue.ProcessFinishedUpdate(updatedProductId);

            OnUpdateFinished(new UpdateFinishedEventArgs(updatedProductId.Id, updateResult.StateCode == ResultStateCode.Success, updateResult.RestartRequired));

            finishedUpdateOperation.Where(_ => updatedProduct != null).Select(operation => operation.Source).MatchSome(source =>
                {
#pragma warning disable
                    
                    _eventTracker.UpdateFinished(updateResult, updatedProduct, source);
                    
#pragma warning restore
                });
        }

        private void OnScanFinished(ScanResult scanResult)
        {
            // Success gives Succeeded; otherwise an error code of -17 gives ConnectionRefused, and
            // anything else, including a null result, gives Failed.
            var scanState = scanResult != null && scanResult.StateCode == ResultStateCode.Success
                ? ScanState.Succeeded
                : scanResult?.Error?.Code == -17
                    ? ScanState.ConnectionRefused
                    : ScanState.Failed;
            // Products are taken only from a successful scan; a failed scan passes null to the
            // dictionary.
            var foundProducts = scanState == ScanState.Succeeded
                ? scanResult?.FoundProducts?.Values
                : null;

            _lastKnownProducts = new ProductDictionary(foundProducts);
            // Listeners get only products with a name; the cache keeps all found products.
            var productDictionary = new ProductDictionary(_lastKnownProducts?.Values.Where(product => product.Name != null));

            ScanFinished?.Invoke(this, new ScanFinishedEventArgs(scanState, productDictionary));
            
            // Execute auto, thereby only the triggered scan
            if (Interlocked.Exchange(ref _lastScanOperationSource, 0) == (int)OperationSource.AutoScheduled)
            {
                ExecuteAutoUpdate(productDictionary, OperationSource.AutoScheduled);
            }
        }

        private void ExecuteAutoUpdate(ProductDictionary productDictionary, OperationSource source)
        {
            // Auto-update runs only while the controller reports it as enabled.
            if (!_autoUpdateStateController.GetState().IsEnabled)
                return;

            // Only Outdated products are taken; with an AutoScheduled source optional products are
            // skipped, so a scheduled scan finding one required and one optional outdated product
            // queues only the required one.
            var outdatedProductIds = productDictionary.Where(p =>
                p.Value.State == AppWorkflowState.Outdated &&
                (!(source == OperationSource.AutoScheduled) || !p.Value.IsOptional))
                .Select(p => p.Key).ToList();

            if (outdatedProductIds.Any())
            {
                Logger.Information("Auto-update has started for {Count} outdated apps", outdatedProductIds.Count);
                // Goes through EnqueueUpdate, so the license check and the Queued marking apply
                // here too.
                EnqueueUpdate(outdatedProductIds, source);
            }
            else
            {
                Logger.Information("Auto-update has not been started as there are no outdated apps");
            }
        }

        private void OnUpdateStateChanged(IReadOnlyCollection<ProductIdentifier> productIds,
            AppWorkflowState newState, ReducerStrategy reducerStrategy)
        {
            // Reduces the whole cached dictionary, then reads the cache again to report only the
            // requested IDs.
            SafeUpdateProducts(lastKnownProducts => _productReducer.Reduce(productIds, newState,
                lastKnownProducts, reducerStrategy));

            // Products without a name are left out of the event even if their state changed.
            var reducedProducts = _lastKnownProducts
                .Where(pair => productIds.Contains(pair.Key) && pair.Value.Name != null)
                .ToDictionary(pair => pair.Key, 
                    pair => (pair.Value?.State) ?? AppWorkflowState.Unknown);
            UpdateStateChanged?.Invoke(this, reducedProducts);
        }

        private void OnFeatureUpdated(object sender, EventArgs e)
        {
            // Acts only when the feature is gone: queued updates are cancelled and their states
            // rolled back.
            if (_licenseFeatureProvider.HasFeature(LicenseFeature.SoftwareUpdater))
                return;

            CancelQueuedUpdates();
        }
        
        /// <summary>
        /// Optimistic update: the reducer builds a new dictionary from a snapshot, and the swap
        /// succeeds only if the cache still holds that snapshot. If another thread swapped first,
        /// the reducer runs again on the newer cache, so it may be called several times and must
        /// only compute its result.
        /// </summary>
        private void SafeUpdateProducts(Func<ProductDictionary, ProductDictionary> reducerFunc)
        {
            var currentDictionary = _lastKnownProducts;
            while (true)
            {
                var workingDictionary = reducerFunc(currentDictionary);
                var referenceCopy = Interlocked.CompareExchange(ref _lastKnownProducts, workingDictionary, currentDictionary);
                if (ReferenceEquals(referenceCopy, currentDictionary))
                    return;
                
                // Takes the current cache as the next snapshot before retrying.
                currentDictionary = _lastKnownProducts;
            }
        }
    }
}
