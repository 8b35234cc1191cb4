/*
 * Forwards actions to the WPF dispatcher of Application.Current so they run on the UI thread. When
 * no application is current, the Action-only BeginInvoke and Invoke do nothing, Invoke<TResult>
 * returns None, and the prioritized BeginInvoke throws InvalidOperationException.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    [ExportEx(typeof(IUiThreadDispatcher))]
    public class UiThreadDispatcher : IUiThreadDispatcher
    {
        public void BeginInvoke(Action action)
        {
            // Queues the action and returns without waiting; Invoke below blocks until the action
            // has run.
            Application.Current?.Dispatcher.BeginInvoke(action);
        }
        
        public Task BeginInvoke(Action action, DispatcherPriority priority, params object[] args) {
            var current = Application.Current;
            if (current == null)
                throw new InvalidOperationException("Cannot invoke dispatcher action: Application is not available");
            // The returned Task completes when the queued operation finishes.
            return current.Dispatcher.BeginInvoke(action, priority, args).Task;
        }

        public void Invoke(Action action)
        {
            Application.Current?.Dispatcher.Invoke(action);
        }

        public Maybe<TResult> Invoke<TResult>(Func<TResult> action)
        {
            var current = Application.Current;
            // The cast gives both branches of the conditional the type Maybe<TResult>.
            return current == null ? (Maybe<TResult>)Maybe.None : current.Dispatcher.Invoke(action);
        }

        public Maybe<DispatcherOperation> InvokeAsync(Action action)
        {
            return Application.Current?.Dispatcher.InvokeAsync(action);
        }
    }
}
