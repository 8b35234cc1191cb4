/*
 * Runs product updates one at a time. Operations are queued without duplicates, and whenever no
 * update is current the next one is dequeued and started through the updater client. The current
 * operation stays set until ProcessFinishedUpdate is called with its product, which clears it and
 * starts the next. If starting fails, UpdateFailed is raised and the operation stays current. All
 * access to the queue and the current operation goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    [ExportEx(typeof(IUpdateQueue), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IUpdateStateProvider), IfAlreadyExported.AppendNotKeyed)]
    public class UpdateQueue : IUpdateQueue, IUpdateStateProvider
    {
        private readonly Queue<UpdateOperation> _queue = new Queue<UpdateOperation>();

        private readonly object _updateLock = new object();

        private readonly ISwuSpotlightClient _swuSpotlightClient;

        public UpdateQueue(ISwuSpotlightClient swuSpotlightClient)
        {
            _swuSpotlightClient = swuSpotlightClient;
        }

        /// <summary>
        /// Operation whose update was last started, or null when idle; it is guarded by
        /// _updateLock.
        /// </summary>
        private UpdateOperation _currentUpdateOperation;

        public event EventHandler<UpdateFailedEventArgs> UpdateFailed;

        public IUpdateState GetCurrentState()
        {
            lock (_updateLock)
            {
                // ToList copies the queued IDs, so callers get a snapshot that later queue changes
                // do not affect.
                return new UpdateState(_currentUpdateOperation?.Id, _queue.Select(item => item.Id).ToList());
            }
        }

        public void Enqueue(IEnumerable<UpdateOperation> operations)
        {
            lock (_updateLock)
            {
                foreach (var operation in operations)
                {
                    Enqueue(operation);
                }
            }

            // Called after the loop's lock is released; TryStartNextUpdate takes the lock again
            // itself.
            TryStartNextUpdate();
        }

        public void Clear()
        {
            lock (_updateLock)
            {
                // Only pending operations are dropped, and a current update stays set until its
                // finish is processed.
                _queue.Clear();
            }
        }

        public Maybe<UpdateOperation> ProcessFinishedUpdate(ProductIdentifier productIdentifier)
        {
            var currentUpdateOperation = Maybe<UpdateOperation>.None;
            lock (_updateLock)
            {
                // A finish for any other product, or while idle, returns None but still tries to
                // start the next update.
                if (Equals(_currentUpdateOperation?.Id, productIdentifier))
                {
                    currentUpdateOperation = _currentUpdateOperation;
                    _currentUpdateOperation = null;
                }
            }

            TryStartNextUpdate();
            return currentUpdateOperation;
        }

        private void Enqueue(UpdateOperation updateOperation)
        {
            // Contains compares with UpdateOperation.Equals, so a repeated product Id is skipped
            // and the existing entry keeps its original Source. Callers hold _updateLock.
            if (!_queue.Contains(updateOperation))
            {
                _queue.Enqueue(updateOperation);
            }
        }

        private void TryStartNextUpdate()
        {
            lock (_updateLock)
            {
                // Returning here while an update is current keeps at most one update running.
                if (_currentUpdateOperation != null || _queue.Count == 0)
                {
                    return;
                }

                _currentUpdateOperation = _queue.Dequeue();

                var productIdentifier = _currentUpdateOperation.Id;

                var error = false;

                // InitiateUpdate runs while the lock is held, so other queue calls wait for it. A
                // None result counts as failure.
                if (!_swuSpotlightClient.InitiateUpdate(productIdentifier).ValueOr(false))
                {
                    error = true;
                }

                if (error)
                {
                    // UpdateFailed handlers also run inside the lock, and _currentUpdateOperation
                    // still refers to the failed product.
                    UpdateFailed?.Invoke(this, new UpdateFailedEventArgs(productIdentifier.Id));
                }
            }
        }

        /// <summary>
        /// Snapshot of the current and queued products returned by GetCurrentState.
        /// </summary>
        private sealed class UpdateState : IUpdateState
        {
            public UpdateState(ProductIdentifier updating, IReadOnlyCollection<ProductIdentifier> queued)
            {
                Updating = updating;
                Queued = queued;
            }

            public Maybe<ProductIdentifier> Updating { get; }

            public IReadOnlyCollection<ProductIdentifier> Queued { get; }
        }
    }
}
