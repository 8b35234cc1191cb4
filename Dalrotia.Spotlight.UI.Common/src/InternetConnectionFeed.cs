using System;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common
{
    /// <summary>
    /// Whether a network connection is up: the current answer on subscribing, then every change.
    /// </summary>
    public interface IInternetConnectionFeed : IObservable<bool>
    {
    }

    [ExportEx(typeof(IInternetConnectionFeed))]
    internal sealed class InternetConnectionFeed : IInternetConnectionFeed
    {
        private readonly IObservable<bool> _feed =
            Observable.Defer(() => Observable.Return(NetworkInterface.GetIsNetworkAvailable()))
                      .Concat(Observable.FromEventPattern<NetworkAvailabilityChangedEventHandler, NetworkAvailabilityEventArgs>(
                                            handler => NetworkChange.NetworkAvailabilityChanged += handler,
                                            handler => NetworkChange.NetworkAvailabilityChanged -= handler)
                                        .Select(e => e.EventArgs.IsAvailable))
                      .DistinctUntilChanged();

        public IDisposable Subscribe(IObserver<bool> observer) => _feed.Subscribe(observer);
    }
}
