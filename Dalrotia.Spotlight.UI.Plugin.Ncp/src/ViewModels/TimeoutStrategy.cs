/*
 * Provides a one-minute timeout as an observable. Each subscriber gets its own timer on the
 * injected task scheduler, which emits a single Unit one minute after subscribing and then
 * completes.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    internal sealed class TimeoutStrategy : ITimeoutStrategy, IObservable<Unit>
    {
        private readonly IObservable<Unit> _timeout;

        public TimeoutStrategy([ImportEx("TaskScheduler")] IScheduler scheduler)
        {
            _timeout = Observable.Timer(TimeSpan.FromMinutes(1), scheduler)
                .Select(_ => Unit.Default);
        }

        public IDisposable Subscribe(IObserver<Unit> observer) => _timeout.Subscribe(observer);
    }
}
