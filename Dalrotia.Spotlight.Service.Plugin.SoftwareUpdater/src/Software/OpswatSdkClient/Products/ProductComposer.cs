/*
 * Builds the list of products found on a machine from detected product info, and turns each
 * non-optional missing Windows Update patch into its own product entry. Products with no missing
 * patches are composed right away and put in a shared BlockingCollection of tasks. Patch tasks are
 * added to the same collection later by a background step. A collection processor drains the
 * collection on a thread-pool thread and reports progress. After the patch step ends, adding is
 * closed so the processor can finish. Results are then filtered so that timed-out operations are
 * left out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.DetectProducts;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products
{
    [ExportEx(typeof(IProductComposer))]
    internal class ProductComposer : IProductComposer
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ProductComposer>();
        private readonly IPatchUpdateStrategy _patchUpdateStrategy;
        private readonly IProductFactory _productFactory;
        private readonly IProductFilter _productFilter;
        /// <summary>
        /// Drains the shared blocking collection of product tasks in ComposeAsync and gathers their
        /// results.
        /// </summary>
        private readonly ITaskCollectionProcessor<Result<ProductWrapper, OpswatSdkError>> _taskCollectionProcessor;
        /// <summary>
        /// Every piece of work here is moved to a thread-pool thread through this runner, each with
        /// the caller's cancellation token.
        /// </summary>
        private readonly ITaskRunner _taskRunner;

        public ProductComposer(IPatchUpdateStrategy patchUpdateStrategy,
            IProductFactory productFactory, IProductFilter productFilter,
            ITaskCollectionProcessor<Result<ProductWrapper, OpswatSdkError>> taskCollectionProcessor,
            ITaskRunner taskRunner)
        {
            _patchUpdateStrategy = patchUpdateStrategy;
            _productFactory = productFactory;
            _productFilter = productFilter;
            _taskCollectionProcessor = taskCollectionProcessor;
            _taskRunner = taskRunner;
        }

        public async Task<FoundProductsResult> ComposeAsync(ICollection<ProductInfo> products,
            System.Action<int> progressReporter, CancellationToken cancellationToken)
        {
            _logger.Information("Total detected products: {Detected}", products.Count);

            // The ConcurrentBag constructor enumerates the Select at once, so every direct
            // ComposeProductAsync task starts here, before the patch step. A bag keeps no order,
            // so results are not in input order.
            var blockingTasks = new BlockingCollection<Task<Result<ProductWrapper, OpswatSdkError>>>(
                new ConcurrentBag<Task<Result<ProductWrapper, OpswatSdkError>>>(
                    products
                        .Where(product => !_patchUpdateStrategy.HasMissingPatches(product))
                        .Select(product => ComposeProductAsync(product, cancellationToken))));

            using (blockingTasks)
            {
                // The patch producer and the collection consumer run at the same time; patch tasks
                // join the collection while it is being drained.
                var pupTask = ProcessPatchesAsync(products, blockingTasks, cancellationToken);
                var resultsTask = _taskRunner.RunOnThreadPoolThread(
                    () => _taskCollectionProcessor.ProcessAsync(blockingTasks, progressReporter, cancellationToken),
                    cancellationToken);
                try
                {
                    await pupTask;
                }
                catch (OperationCanceledException taskEx)
                {
                    _logger.Warning(taskEx, "Processing patches was cancelled");
                }
                finally
                {
                    // This runs in finally so the consumer is always told that no more tasks will
                    // come, even after cancellation. Calling Add after this point would throw, so
                    // it must wait for the patch step.
                    blockingTasks.CompleteAdding();
                }

                try
                {
                    // Successes and real errors are kept. Errors with code SUCCESS come only from
                    // RunOperationOnThreadPoolAsync timeouts, so those entries are dropped here.
                    var totalProducts = (await resultsTask)
                        .Where(entry => entry.Match(product => true, error => error.Code != ReturnCode.SUCCESS));

                    return new FoundProductsResult(totalProducts);
                }
                catch (OperationCanceledException taskEx)
                {
                    _logger.Warning(taskEx, "Processing was cancelled");
                    // If the consumer is cancelled, nothing is returned rather than a partial
                    // list.
                    return new FoundProductsResult(Enumerable.Empty<Result<ProductWrapper, OpswatSdkError>>());
                }
            }
        }

        private Task ProcessPatchesAsync(ICollection<ProductInfo> products,
            BlockingCollection<Task<Result<ProductWrapper, OpswatSdkError>>> processingCollection,
            CancellationToken cancellationToken)
        {
            return _taskRunner.RunOnThreadPoolThread(async () =>
            {
                // The missing-patch lists for all Windows Update Agent products are fetched and
                // flattened first, so no patch task is added until every lookup has finished.
                var patchEnhancedTasks = (await Task.WhenAll(products
                        .Where(_patchUpdateStrategy.IsWindowsUpdateAgent)
                        .Select(product => ComposePatchesAsync(product, cancellationToken))))
                    .SelectMany(task => task)
                    .ToArray();

                // Add with the token throws OperationCanceledException on cancellation, and
                // ComposeAsync catches and logs it.
                patchEnhancedTasks.ForEach(task => processingCollection.Add(task, cancellationToken));

                // The returned task completes only after every patch product has been built.
                await Task.WhenAll(patchEnhancedTasks);
            }, cancellationToken);
        }

        private Task<Result<ProductWrapper, OpswatSdkError>> ComposeProductAsync(ProductInfo product,
            CancellationToken cancellationToken)
        {
            return RunOperationOnThreadPoolAsync(
                () =>
                {
                    // Unsupported products still appear in the result, wrapped as unsupported,
                    // instead of being dropped.
                    if (!_productFilter.IsSupported(product))
                    {
                        return ProductWrapper.Unsupported(_productFactory.CreateFromUnsupportedProduct(product));
                    }

                    // A factory error becomes an error result, which ComposeAsync keeps unless its
                    // code is SUCCESS.
                    return _productFactory.CreateFromProduct(product).Match<Result<ProductWrapper, OpswatSdkError>>(
                        result => ProductWrapper.Supported(result),
                        Result<ProductWrapper, OpswatSdkError>.Error);
                }, $"CreateFromProduct {product.Signature} ({product.SignatureName})", cancellationToken);
        }

        private Task<IEnumerable<Task<Result<ProductWrapper, OpswatSdkError>>>> ComposePatchesAsync(
            ProductInfo product, CancellationToken cancellationToken)
        {
            return _taskRunner.RunOnThreadPoolThread(() => _patchUpdateStrategy.GetMissingPatches(product)
                    .Match<IEnumerable<Task<Result<ProductWrapper, OpswatSdkError>>>>(patches =>
                        patches.Where(patch => patch.Category != PatchCategory.OPTIONAL).Select(patch =>
                            RunOperationOnThreadPoolAsync(() =>
                                Result<ProductWrapper, OpswatSdkError>.Success(new ProductWrapper(
                                    _productFactory.CreateFromPatch(product.Signature, patch),
                                    _productFilter.IsSupported(patch)))
                                , $"CreateFromPatch {patch.Title}", cancellationToken)),
                        error =>
                        {
                            // A missing Windows Update category is reported as GENERIC_FAILURE and
                            // keeps the original description. Any other error passes through
                            // unchanged.
                            var updatedError = error.Code == ReturnCode.WUC_CATEGORY_DOES_NOT_EXIST
                                ? new OpswatSdkError(ReturnCode.GENERIC_FAILURE, error.Description)
                                : error;

                            // The error is returned as one completed task, so it flows through the
                            // collection like a product.
                            return new[]
                            {
                                Task.FromResult(Result<ProductWrapper, OpswatSdkError>.Error(updatedError))
                            };
                        })
                , cancellationToken);
        }

        private async Task<Result<ProductWrapper, OpswatSdkError>> RunOperationOnThreadPoolAsync(
            System.Func<Result<ProductWrapper, OpswatSdkError>> func, string operation,
            CancellationToken cancellationToken)
        {
            try
            {
                // The operation name is used only for logging and for the timeout error text.
                return await _taskRunner.RunOnThreadPoolThread(func, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                _logger.Warning("{Operation} cancelled due to timeout", operation);
                // Code SUCCESS marks this as a timeout, and ComposeAsync filters these out, so a
                // timed-out operation leaves no entry. Only TaskCanceledException is caught here.
                return Result<ProductWrapper, OpswatSdkError>.Error(new OpswatSdkError(ReturnCode.SUCCESS,
                    operation + " cancelled due to timeout"));
            }
        }
    }
}
