namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    using System;
    using System.Collections.Generic;
    using Dalrotia.Functional;
    using Common.Interface.Services.SoftwareUpdater;
    using Common.Interface.Services.SoftwareUpdater.DataContracts;

    /// <summary>
    /// This is an interface that handles all the update operations for a <see cref="ProductIdentifier"/>.
    /// </summary>
    public interface IUpdateQueue
    {
        /// <summary>
        /// Triggered when an update was failed.
        /// </summary>
        event EventHandler<UpdateFailedEventArgs> UpdateFailed;

        /// <summary>
        /// Clears all pending update operations of the queue.
        /// </summary>
        void Clear();

        /// <summary>
        /// This method enqueues new <see cref="IEnumerable{UpdateOperation}"/> for update.
        /// </summary>
        /// <param name="operations">A set of item of type <see cref="UpdateOperation"/>. </param>
        void Enqueue(IEnumerable<UpdateOperation> operations);

        /// <summary>
        /// Signals that an update was finished. This method will start the next queued update operation (if any).
        /// </summary>
        /// <param name="productIdentifier">The finished update.</param>
        /// <returns>A result of an already started operation.</returns>
        Maybe<UpdateOperation> ProcessFinishedUpdate(ProductIdentifier productIdentifier);
    }
}
