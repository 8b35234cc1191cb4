/*
 * Satisfies IUiThreadDispatcher without running anything: every overload, synchronous or
 * asynchronous, throws NotImplementedException, so any code that tries to marshal work onto the UI
 * thread through it fails at the call.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Dalrotia.Spotlight.UI.Application.EmbargoDependencies
{
    public class NotImplementedUiThreadDispatcher : IUiThreadDispatcher
    {
        public void BeginInvoke(Action action)
        {
            throw new NotImplementedException();
        }

        public Task BeginInvoke(Action action, DispatcherPriority priority, params object[] args)
        {
            throw new NotImplementedException();
        }

        public void Invoke(Action action)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before producing a Maybe, so callers never receive an empty result to match on.
        /// </summary>
        public Maybe<TResult> Invoke<TResult>(Func<TResult> action)
        {
            throw new NotImplementedException();
        }

        public Maybe<DispatcherOperation> InvokeAsync(Action action)
        {
            throw new NotImplementedException();
        }
    }
}
