/*
 * Builds one shared feed of connection state transitions from VPN service events. A status stream
 * starts with Unknown, adds a status fetched in the background, then follows live StatusChanged
 * events; it is paired into previous and current windows and combined with a flag from traffic
 * data, so a drop to NotConnected while the traffic limit is reached carries the
 * TrafficLimitReached error.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;

using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;

using Dalrotia.Spotlight.Common.Utils.Reactive;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
    [ExportEx(typeof(IVpnStateMachine))]
    class VpnStateMachine : IVpnStateMachine
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnStateMachine>(Component.UI);

        public VpnStateMachine(IVpnServiceClient vpnService, ITaskRunner taskRunner)
        {
            var statusFeed = CreateVpnStatusFeed(vpnService, taskRunner);

            var trafficLimitReachedFeed =
                CreateTrafficDataFeed(
                    vpnService,
                    taskRunner)
                .Select(IsTrafficLimitReached)
                .DistinctUntilChanged();

            // Index 0 of each window is taken as the previous status and index 1 as the current
            // one; e.g. Connected then NotConnected with 500 of a 500 limit used yields
            // StateTransition(Connected, NotConnected, TrafficLimitReached).
            StateFeed = statusFeed.SlidingWindow(2)
                .CombineLatest(
                    trafficLimitReachedFeed,
                    (states, isTrafficLimitReached) =>
                    {
                        var previous = states[0].Status;
                        var (status, error) = states[1];
                        error = (status == VpnConnectionStatus.NotConnected && isTrafficLimitReached)
                            ? VpnErrorCode.TrafficLimitReached
                            : error;
                        return new StateTransition(previous, status, error);
                    })
                .DistinctUntilChanged()
                .Do(transition => _logger.Debug("Status changed: from {@From} to {@To}", transition.From, transition.To))
                .ReplayLatest()
                .RefCount();
        }

        public IObservable<StateTransition> StateFeed { get; }

        private IObservable<(VpnConnectionStatus Status, VpnErrorCode ErrorCode)> CreateVpnStatusFeed(
            IVpnServiceClient vpnService, ITaskRunner taskRunner)
        {
            var statusFeed =
                Observable
                    .FromEventPattern<VpnConnectionStatusEventArgs>(vpnService, "StatusChanged")
                    .Select(args => (args.EventArgs.Status, args.EventArgs.ErrorCode))
                    .Do(status => _logger.Debug("new status: {@Status}", status))
                    .DistinctUntilChanged();

            // The initial feed emits Unknown at once so the state has a starting value, and
            // TakeUntil drops it when the first live event arrives, so a slow initial GetStatus
            // cannot overwrite a newer status.
            return Observable
                .Merge(
                    CreateInitialStatusFeed(vpnService, taskRunner)
                        .StartWith((VpnConnectionStatus.Unknown, VpnErrorCode.NoError))
                        .TakeUntil(statusFeed),
                    statusFeed);
        }

        private IObservable<TrafficData> CreateTrafficDataFeed(IVpnServiceClient vpnService, ITaskRunner taskRunner)
        {
            var trafficDataFeed = Observable
                .FromEventPattern<VpnTrafficEventArgs>(vpnService, "TrafficChanged")
                .Select(args => args.EventArgs.TrafficData)
                .Do(trafficData => _logger.Verbose("new traffic data: {@TrafficData}", trafficData));

            // Merge subscribes to the event feed before the sentinel feed runs, so the handler is
            // attached before the traffic refresh is requested.
            return Observable
                .Merge(trafficDataFeed, CreateMaxTrafficDataFeed())
                .DistinctUntilChanged();

            IObservable<TrafficData> CreateMaxTrafficDataFeed()
            {
                return Observable.Create<TrafficData>(observer =>
                {
                    // The sentinel has an unlimited limit and zero use, so the limit flag starts
                    // false and CombineLatest can emit before any real traffic data arrives.
                    observer.OnNext(new TrafficData
                    {
                        TrafficLimit = ulong.MaxValue,
                        UsedTraffic = 0ul
                    });

                    taskRunner.StartOnThreadPoolThread(() =>
                    {
                        _logger.Debug("refreshing traffic data");
                        vpnService.RefreshTraffic();
                    });

                    observer.OnCompleted();

                    return Disposable.Empty;
                });
            }
        }

        private IObservable<(VpnConnectionStatus Status, VpnErrorCode ErrorCode)> CreateInitialStatusFeed(
            IVpnServiceClient vpnService, ITaskRunner taskRunner) =>
                Observable.Create<(VpnConnectionStatus Status, VpnErrorCode ErrorCode)>(observer =>
                {
                    // The status is fetched off the subscribing thread; on failure nothing is
                    // emitted and the state stays Unknown until a StatusChanged event. Returning
                    // Disposable.Empty means unsubscribing does not stop the query.
                    taskRunner.StartOnThreadPoolThread(() =>
                    {
                        _logger.Debug("fetching initial status from VPN service");

                        VpnConnectionStatusResponse response = vpnService.GetStatus();
                        if (response.IsSuccess())
                        {
                            _logger.Debug("initial status: {InitialStatus}", response.Status);
                            observer.OnNext((response.Status, VpnErrorCode.NoError));
                        }
                        else
                        {
                            _logger.Debug("fetching initial status failed: {Response}", response.Response);
                        }

                        observer.OnCompleted();
                    });

                    return Disposable.Empty;
                });

        private static bool IsTrafficLimitReached(TrafficData trafficData)
        {
            // A limit of 0 never counts as reached; otherwise use at or above the limit does, e.g.
            // 500 of 500 is true and 499 of 500 is false.
            return trafficData.TrafficLimit > 0 && trafficData.UsedTraffic >= trafficData.TrafficLimit;
        }
    }
}
