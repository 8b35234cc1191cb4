/*
 * Shuts the WPF application down from a background thread. ShutdownAsync starts work on a
 * thread-pool thread, optionally waits for the given delay, then queues Shutdown on the UI
 * dispatcher at ApplicationIdle priority, so it runs after pending UI work. The method returns
 * void, so callers cannot observe when shutdown happens.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IAppShutdownService))]
    class AppShutdownService : IAppShutdownService
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IUiThreadDispatcher _dispatcher;

        public AppShutdownService(ITaskRunner taskRunner, IUiThreadDispatcher dispatcher)
        {
            _taskRunner = taskRunner;
            _dispatcher = dispatcher;
        }

        public void ShutdownAsync(TimeSpan? delay = default(TimeSpan?)) =>
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                if (delay.HasValue)
                    await _taskRunner.Delay(delay.Value, CancellationToken.None);

                await _dispatcher.BeginInvoke(Shutdown, DispatcherPriority.ApplicationIdle);
            });

        /// <summary>
        /// When Application.Current is null, as with no running WPF application, nothing happens;
        /// being virtual, it can be replaced in a subclass.
        /// </summary>
        protected virtual void Shutdown() => Application.Current?.Shutdown();
    }
}
