/*
 * Runs actions on the UI thread, either queued or blocking, optionally with a priority. Invoke
 * with a result and InvokeAsync return Maybe, so the result or operation may be absent.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    public interface IUiThreadDispatcher
    {
        void BeginInvoke(Action action);
        Task BeginInvoke(Action action, DispatcherPriority priority, params object[] args);
        void Invoke(Action action);
        Maybe<TResult> Invoke<TResult>(Func<TResult> action);
        Maybe<DispatcherOperation> InvokeAsync(Action action);
    }
}
