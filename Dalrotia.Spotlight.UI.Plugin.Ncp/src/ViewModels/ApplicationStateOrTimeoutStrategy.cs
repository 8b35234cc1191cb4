using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.UI.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.ViewModels
{
    /// <summary>
    /// Emits a single Unit one minute after each subscription, or earlier when the application
    /// state changes from the one it has at subscription.
    /// </summary>
    internal sealed class ApplicationStateOrTimeoutStrategy : IApplicationStateOrTimeoutStrategy
    {
        private readonly IObservable<Unit> _timeout;

        public ApplicationStateOrTimeoutStrategy(IApplicationStateFeed stateFeed, [ImportEx("TaskScheduler")] IScheduler scheduler)
        {
            // The feed replays the current state first, which Skip drops.
            _timeout = Observable.Timer(TimeSpan.FromMinutes(1), scheduler)
                .Select(_ => Unit.Default)
                .Merge(stateFeed.DistinctUntilChanged().Skip(1).Select(_ => Unit.Default))
                .Take(1);
        }

        public IDisposable Subscribe(IObserver<Unit> observer) => _timeout.Subscribe(observer);
    }
}
