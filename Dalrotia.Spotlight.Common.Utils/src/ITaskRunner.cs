using System;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Runs work on thread-pool threads; the Start forms log and swallow failures, the Run forms
    /// hand back the task. TaskRunner is the implementation.
    /// </summary>
    public interface ITaskRunner : IDelay
    {
        void StartOnThreadPoolThread(Action action);
        void StartOnThreadPoolThread(Action action, CancellationToken cancellationToken);
        void StartOnThreadPoolThread(Func<Task> func);
        void StartOnThreadPoolThread(Func<Task> func, CancellationToken cancellationToken);

        Task RunOnThreadPoolThread(Action action);
        Task RunOnThreadPoolThread(Action action, CancellationToken cancellationToken);
        Task RunOnThreadPoolThread(Func<Task> func);
        Task RunOnThreadPoolThread(Func<Task> func, CancellationToken cancellationToken);
        Task<T> RunOnThreadPoolThread<T>(Func<Task<T>> func);
        Task<T> RunOnThreadPoolThread<T>(Func<Task<T>> func, CancellationToken cancellationToken);
        Task<T> RunOnThreadPoolThread<T>(Func<T> func);
        Task<T> RunOnThreadPoolThread<T>(Func<T> func, CancellationToken cancellationToken);

        Action<TimeSpan> ThrottledExecute(Action action);
    }
}
