/*
 * Updates a batch of outdated software products through the updater facade and turns the stream of
 * per-product finish events into one awaited result. ResolveAsync builds a single-use
 * IssuesResolver. Its Run attaches handlers to the facade's UpdateFinished event and the one-shot
 * timer, enqueues every product, and returns a task. That task completes once a 1-based cursor has
 * passed the last product. Each finish event, or five minutes without one, advances the cursor and
 * reports percentage progress, while ResolveResultsBuilder records successful, failed and
 * timed-out ids.
 */
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Common.Interface.Timer;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Functional;
using System;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.IssueScannerResolver
{
    [ExportEx(typeof(IResolveRunner))]
    internal sealed class ResolveRunner : IResolveRunner
    {
        /// <summary>
        /// This is an inactivity window, not a total limit: ResetTimer restarts it on every finish
        /// event and every timeout.
        /// </summary>
        private static readonly TimeSpan ResolveTimeout = TimeSpan.FromMinutes(5);
        private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger<ResolveRunner>(Component.SoftwareUpdater);

        private readonly ISoftwareUpdaterFacade _softwareUpdaterFacade;
        private readonly IUpdateStateProvider _updateStateProvider;
        private readonly IOneShotTimer _timer;

        public ResolveRunner(ISoftwareUpdaterFacade softwareUpdaterFacade, 
            IUpdateStateProvider updateStateProvider,
            IOneShotTimer timer)
        {
            _softwareUpdaterFacade = softwareUpdaterFacade;
            _updateStateProvider = updateStateProvider;
            _timer = timer;
        }

        public async Task<ResolveResults> ResolveAsync(IEnumerable<OutdatedSoftwareIssueDetail> issues, 
            IProgress<ProgressEventArgs> progress = null)
        {
            // The resolver serves one call only, and disposing it after the await detaches its
            // handlers so later facade events and timer ticks no longer reach it.
            using (var resolver = new IssuesResolver(issues, progress, _softwareUpdaterFacade, _updateStateProvider, _timer))
            {
                return await resolver.Run();
            }
        }

        private sealed class IssuesResolver : IDisposable
        {
            private const double MaxProgress = 100;

            public IssuesResolver(IEnumerable<OutdatedSoftwareIssueDetail> issues,
                IProgress<ProgressEventArgs> progress,
                ISoftwareUpdaterFacade facade,
                IUpdateStateProvider updateStateProvider,
                ITimer timer)
            {
                _progress = progress;
                _facade = facade;
                _timer = timer;

                var currentState = updateStateProvider.GetCurrentState();
                // Products the updater already handles come first: the one updating now, if any,
                // then the queued ones in queue order.
                var orderInUpdateQueue = new List<ProductIdentifier>
                {
                    currentState.Updating.ToAddIfHasValue(),
                    currentState.Queued
                };

                // Orders the issues like the updater's queue so the cursor walks products in the
                // order they are likely to finish. Example: updating B, queued [A], issues [A, C,
                // B] get keys 1, MaxValue, 0 and become [B, A, C]. OrderBy is stable, so products
                // outside the queue keep their input order.
                var applications = issues
                    .Select(x => new { Issue = x, ProductId = new ProductIdentifier(x.Id) })
                    .OrderBy(x => orderInUpdateQueue.Contains(x.ProductId) ? orderInUpdateQueue.IndexOf(x.ProductId) : Int32.MaxValue)
                    .ToList();

                // _issues and _productIds are parallel lists that share one position index.
                _issues = applications.Select(x => x.Issue).ToList();
                _productIds = applications.Select(x => x.ProductId).ToList();
            }

            public Task<ResolveResults> Run()
            {
                // The first report shows 0 percent and entry 1 of the list.
                ReportProgress();
                // Handlers are attached before enqueueing so no finish event raised during the
                // enqueue is missed.
                _facade.UpdateFinished += OnApplicationUpdated;

                _timer.Elapsed += OnTimeout;
                _timer.Start(ResolveTimeout);

                _facade.EnqueueUpdate(_productIds, OperationSource.UI);
                return _tcs.Task;
            }

            private void ReportProgress()
            {
                // This is the percentage of products with a recorded outcome, timed-out ones
                // included; for example, 1 of 4 gives 25.
                var progress = new ProgressEventArgs(
                    _resultsBuilder.UpdatedCount * MaxProgress / _issues.Count,
                    "SWU_Updating",
                    GetCurrentUpdateInfo(),
                    string.Empty
                );

                _progress?.Report(progress);
            }

            private void OnApplicationUpdated(object sender, UpdateFinishedEventArgs e)
            {
                // Any event, even one for a product outside this batch, counts as activity and
                // restarts the window.
                ResetTimer();

                // Ignores products of other batches and repeated events for a product already
                // marked successful or failed.
                if (!Contains(e.ProductId) || _resultsBuilder.IsFinished(e.ProductId))
                {
                    return;
                }

                // A timed-out product already advanced the cursor in OnTimeout, so its late
                // outcome is recorded but must not advance the cursor a second time.
                var wasTimedOut = _resultsBuilder.WasTimedOut(e);
                _resultsBuilder.WithFinishedUpdate(e);
                if (wasTimedOut)
                {
                    return;
                }

                ReportNextApp();
            }

            private void OnTimeout(object sender, EventArgs e)
            {
                ResetTimer();

                // The cursor, not an event, decides which product is marked as timed out.
                var timedOutProductId = GetCurrentProductId();
                _resultsBuilder.WithTimedOutUpdate(timedOutProductId);

                Logger.Warning("Updating {DisplayName} was timed out: no events during last 5 minutes.", _issues[_currentlyUpdating - 1].DisplayName);
                ReportNextApp();
            }

            /// <summary>
            /// The cursor moves once per outcome no matter which product finished, so the shown
            /// name follows the ordered list.
            /// </summary>
            private void ReportNextApp()
            {
                var hasNext = TryResolveNext();
                if (!hasNext)
                {
                    ReportFinished();
                    return;
                }

                ReportProgress();
            }

            private bool Contains(string productId)
            {
                return _productIds.Any(x => x.Id == productId);
            }

            private string GetCurrentProductId()
            {
                return _productIds[_currentlyUpdating - 1].Id;
            }

            private string GetCurrentUpdateInfo()
            {
                return $"{_currentlyUpdating} / {_issues.Count} - {_issues[_currentlyUpdating - 1].DisplayName}";
            }

            /// <summary>
            /// The cursor is 1-based; with 3 issues it goes 1, 2, 3, and the third outcome returns
            /// false, which completes the task.
            /// </summary>
            private bool TryResolveNext()
            {
                if (_currentlyUpdating == _issues.Count)
                {
                    return false;
                }

                _currentlyUpdating += 1;
                return true;
            }

            /// <summary>
            /// Stop before Start gives a fresh full window instead of leaving the earlier countdown
            /// running.
            /// </summary>
            private void ResetTimer()
            {
                _timer.Stop();
                _timer.Start(ResolveTimeout);
            }

            private void ReportFinished()
            {
                // Sends a final report at 100 percent with empty texts, then completes the awaited
                // task with the builder's snapshot.
                _progress?.Report(new ProgressEventArgs(MaxProgress, string.Empty, string.Empty, string.Empty));
                _tcs.SetResult(_resultsBuilder.Build());
            }

            public void Dispose()
            {
                _facade.UpdateFinished -= OnApplicationUpdated;
                _timer.Elapsed -= OnTimeout;
            }

            private readonly IProgress<ProgressEventArgs> _progress;
            private readonly ISoftwareUpdaterFacade _facade;
            private readonly ITimer _timer;

            private readonly List<OutdatedSoftwareIssueDetail> _issues;
            private readonly List<ProductIdentifier> _productIds;

            private readonly ResolveResultsBuilder _resultsBuilder = new ResolveResultsBuilder();
            private readonly TaskCompletionSource<ResolveResults> _tcs = new TaskCompletionSource<ResolveResults>();

            /// <summary>
            /// This is the 1-based position of the product shown as updating; list indexes use this
            /// value minus 1.
            /// </summary>
            private int _currentlyUpdating = 1;
        }

        private sealed class ResolveResultsBuilder
        {
            /// <summary>
            /// Timed-out products count as handled, and when a late outcome moves one into success
            /// or failure the total stays the same.
            /// </summary>
            public int UpdatedCount => _successfulIds.Count + _failedIds.Count + _timedOutIds.Count;

            /// <summary>
            /// Timed-out ids are not treated as finished here, so a late outcome for them is still
            /// accepted.
            /// </summary>
            public bool IsFinished(string productId)
            {
                return _successfulIds.Contains(productId) || _failedIds.Contains(productId);
            }

            public bool WasTimedOut(UpdateFinishedEventArgs e)
            {
                return _timedOutIds.Contains(e.ProductId);
            }

            public void WithFinishedUpdate(UpdateFinishedEventArgs e)
            {
                if (_timedOutIds.Contains(e.ProductId))
                {
                    _timedOutIds.Remove(e.ProductId);
                }

                // Once any product reports that a restart is required, the flag stays set.
                _isRestartRequired |= e.RestartRequired;
                if (e.Succeeded)
                {
                    _successfulIds.Add(e.ProductId);
                    return;
                }

                _failedIds.Add(e.ProductId);
            }

            public void WithTimedOutUpdate(string productId)
            {
                _timedOutIds.Add(productId);
            }

            /// <summary>
            /// Products that timed out and never reported an outcome appear in neither list.
            /// </summary>
            public ResolveResults Build()
            {
                return new ResolveResults(_successfulIds, _failedIds, _isRestartRequired);
            }

            private readonly List<string> _successfulIds = new List<string>();
            private readonly List<string> _failedIds = new List<string>();
            private readonly List<string> _timedOutIds = new List<string>();
            private bool _isRestartRequired;
        }
    }
}
