/*
 * Turns the facade's event-driven scan into one awaitable call. ScanAsync returns early when the
 * token is already cancelled, when an update is running, or when a stored result is under 24 hours
 * old. Otherwise it subscribes to the facade's progress and finished events and starts a scan. It
 * then completes a TaskCompletionSource from whichever happens first: the finished event, the
 * caller's cancellation, or the timeout. Every completion path unsubscribes both handlers first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    [ExportEx(typeof(IScanRunner), IfAlreadyExported.Throw)]
    internal class ScanRunner : IScanRunner
    {
        private readonly IClock _clock;
        private readonly ISoftwareUpdaterFacade _softwareUpdaterFacade;

        public ScanRunner(IClock clock, ISoftwareUpdaterFacade softwareUpdaterFacade)
        {
            _clock = clock;
            _softwareUpdaterFacade = softwareUpdaterFacade;
        }

        public async Task<ScanFinishedEventArgs> ScanAsync(TimeSpan timeout, IProgress<ProgressEventArgs> progress = null, CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return await Task.FromCanceled<ScanFinishedEventArgs>(cancellationToken);
            }

            if (IsCurrentlyUpdating)
            {
                // A running update yields an Error state with an empty dictionary rather than an
                // exception, so callers must check the state.
                return await Task.FromResult(new ScanFinishedEventArgs(ScanState.Error, new ProductDictionary()));
            }

            var scanResult = GetLastScanResult();

            // A stored result younger than 24 hours is returned instead of a new scan, and it is
            // reported with ScanState.Finished.
            if (!(scanResult is null))
            {
                var foundProducts = new ProductDictionary(scanResult.FoundProducts.Values);
                return await Task.FromResult(new ScanFinishedEventArgs(ScanState.Finished, foundProducts));
            }

            var tcs = new TaskCompletionSource<ScanFinishedEventArgs>();

            void ScanFinishedHandler(object sender, ScanFinishedEventArgs scanFinishedEventArgs)
            {
                UnsubscribeFromEvents();

                // TrySet is used because the finished event and the timeout callback can both
                // fire, and only the first one takes effect.
                tcs.TrySetResult(scanFinishedEventArgs);
            }

            void OnTimeoutOrCancel()
            {
                UnsubscribeFromEvents();

                // Only the caller's own token counts as cancellation. If the linked token fired
                // without it, the timeout expired. Example: with a 30 s timeout and no finished
                // event, a TimeoutException is set after 30 s.
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetException(new TimeoutException());
                }
            }

            // The await sits inside this using scope, so the timer source stays alive until the
            // scan task completes.
            using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cancellation.CancelAfter(timeout);
            cancellation.Token.Register(OnTimeoutOrCancel);

            void ScanProgressChangedHandler(object sender, int progressValue)
            {
                // Progress is optional, and with a null reporter the values are dropped.
                progress?.Report(new ProgressEventArgs(progressValue));
            }

            _softwareUpdaterFacade.ScanProgressChanged += ScanProgressChangedHandler;
            _softwareUpdaterFacade.ScanFinished += ScanFinishedHandler;

            // Both handlers are attached before StartScan so a scan that finishes quickly does not
            // raise its event unobserved.
            _softwareUpdaterFacade.StartScan(OperationSource.Api);

            return await tcs.Task;

            // Declared after the return, but as a local function it is still in scope for both
            // handlers above.
            void UnsubscribeFromEvents()
            {
                _softwareUpdaterFacade.ScanProgressChanged -= ScanProgressChangedHandler;
                _softwareUpdaterFacade.ScanFinished -= ScanFinishedHandler;
            }
        }

        private ScanResult GetLastScanResult()
        {
            return _softwareUpdaterFacade.GetLastScanResult()
                .Where(result =>
                {
                    // The cutoff comes from the injected clock at check time. Example: at 12:00
                    // UTC on Tuesday, only results finished after 12:00 on Monday count, and one
                    // exactly 24 h old fails the strict comparison.
                    var horusDataExpireTimeStamp = _clock.OffsetUtcNow.Subtract(TimeSpan.FromHours(24));
                    return result.FinishedTimeStamp > horusDataExpireTimeStamp;
                })
                .ValueOr((ScanResult)null);
        }

        private bool IsCurrentlyUpdating =>
            _softwareUpdaterFacade
                .GetUpdateState()
                .Select(x => x == UpdateState.Running)
                .ValueOr(false);
    }
}
