/*
 * Queues synchronous or task-returning actions for a loop started with a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    public interface IAsyncEventLoop
    {
        void StartProcessing(CancellationToken cancellationToken);

        void Enqueue(Action action);

        /// <summary>
        /// An async lambda binds to this overload rather than to Action.
        /// </summary>
        void Enqueue(Func<Task> action);
    }
}
