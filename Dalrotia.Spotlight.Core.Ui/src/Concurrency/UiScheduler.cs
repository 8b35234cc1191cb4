/*
 * Rx scheduler that runs work on the WPF UI thread by passing every call on to a
 * SynchronizationContextScheduler built around the dispatcher thread's context.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows;

namespace Dalrotia.Spotlight.Core.Ui.Concurrency
{
    internal sealed class UiScheduler : IScheduler
    {
        private readonly IScheduler _innerScheduler;

        public UiScheduler()
        {
            // Construction throws InvalidOperationException when no Application exists.
            var app = Application.Current ?? throw new InvalidOperationException(
                          $"Cannot use {nameof(UiScheduler)}: Application is not available");

            // Dispatcher.Invoke runs the lambda on the UI thread, so
            // SynchronizationContext.Current is the dispatcher's context even when the constructor
            // runs on a worker thread; the caller blocks until it returns.
            _innerScheduler =
                app.Dispatcher.Invoke(() => new SynchronizationContextScheduler(SynchronizationContext.Current));
        }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            => _innerScheduler.Schedule(state, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime,
            Func<IScheduler, TState, IDisposable> action)
            => _innerScheduler.Schedule(state, dueTime, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime,
            Func<IScheduler, TState, IDisposable> action)
            => _innerScheduler.Schedule(state, dueTime, action);
        public DateTimeOffset Now => _innerScheduler.Now;
    }
}
