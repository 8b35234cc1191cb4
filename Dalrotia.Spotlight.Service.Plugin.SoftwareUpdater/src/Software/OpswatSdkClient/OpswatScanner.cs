/*
 * Runs a product detection scan through the SDK core and turns the detected products into a result
 * with the product composer, reporting progress along the way. ScanAsync clears the
 * supported-signature cache and then calls DetectProductsAsync. That method asks the core for
 * detected products and either composes them or passes the core's error through. Any exception on
 * that path, including cancellation once the timeout has elapsed, becomes a generic error result
 * instead of reaching the caller.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules;
using Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.Products;
using DryIocAttributes;
using Serilog;
using IOpswatSdkSupportManager =
    Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Utils.ISupportedSignatureCache;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IOpswatScanner))]
    internal class OpswatScanner : IOpswatScanner
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<OpswatScanner>();
        private readonly IOpswatCore _opswatCore;
        private readonly IProductComposer _productComposer;
        private readonly IOpswatSdkSupportManager _supportedSignaturesCache;

        public OpswatScanner(IOpswatCore opswatCore, IProductComposer productComposer,
            IOpswatSdkSupportManager supportedSignaturesCache)
        {
            _opswatCore = opswatCore;
            _productComposer = productComposer;
            _supportedSignaturesCache = supportedSignaturesCache;
        }

        public async Task<Result<FoundProductsResult, OpswatSdkError>> ScanAsync(Action<int> progressReporter,
            TimeSpan timeout)
        {
            // A timeout of zero or less creates no source, so the scan runs with
            // CancellationToken.None and never times out. A positive timeout, for example 30
            // seconds, cancels the token 30 seconds after this point.
            using var cancellationTokenSource = timeout > TimeSpan.Zero ? new CancellationTokenSource(timeout) : null;

            try
            {
                // Invalidated on every call, before detection starts, so no scan sees cache
                // contents left from an earlier scan.
                _supportedSignaturesCache.Invalidate();
                return await DetectProductsAsync(progressReporter, cancellationTokenSource?.Token ?? CancellationToken.None);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to run Scan");
                return Result<FoundProductsResult, OpswatSdkError>.Error(new OpswatSdkError(ReturnCode.Other, "Failed to Scan"));
            }
        }

        private async Task<Result<FoundProductsResult, OpswatSdkError>> DetectProductsAsync(
            Action<int> progressReporter, CancellationToken cancellationToken)
        {
            // Detection is a synchronous call and only composition is awaited, so the token
            // reaches the composer but not the core. A core error is logged and wrapped in an
            // already completed task, so both branches of Match yield the same task type.
            return await _opswatCore.DetectProducts().Match(
                async output =>
                    Result<FoundProductsResult, OpswatSdkError>.Success(
                        await _productComposer.ComposeAsync(output.DetectedProducts, progressReporter,
                            cancellationToken)),
                error =>
                {
                    _logger.Error("Failed to detect products. Error: {Error}", error);
                    return Task.FromResult(Result<FoundProductsResult, OpswatSdkError>.Error(error));
                });
        }
    }
}
