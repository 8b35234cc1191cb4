/*
 * Processes a blocking collection of tasks producing T into an enumerable of results, with integer
 * progress reporting and a cancellation token.
 */
namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using System.Threading;

    internal interface ITaskCollectionProcessor<T>
    {
        Task<IEnumerable<T>> ProcessAsync(BlockingCollection<Task<T>> tasks, Action<int> progressReporter, CancellationToken cancellationToken);
    }
}
