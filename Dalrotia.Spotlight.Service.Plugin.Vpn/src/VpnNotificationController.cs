/*
 * Connects the notifier to the publishing strategies while the managed service runs. Start opens
 * the notifier and subscribes to it. Each received trigger goes through all registered filters in
 * turn, and then the strategy factory picks a strategy to publish it. When a filter drops the
 * trigger or no strategy is found, a warning is logged instead.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class VpnNotificationController : IStartStoppable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<VpnNotificationController>(Component.Vpn);
        private readonly IVpnNotificationStrategyFactory _factory;
        private readonly IVpnNotifier _notifier;
        private readonly IEnumerable<IVpnNotificationFilter> _filters;

        public VpnNotificationController(
            IVpnNotificationStrategyFactory factory,
            IVpnNotifier notifier,
            IEnumerable<IVpnNotificationFilter> filters)
        {
            _logger.Information("Created VPN notification controller");
            _factory = factory;
            _notifier = notifier;
            _filters = filters;
        }

        public void Start()
        {
            _logger.Information("Starting VPN notification controller");

            // Initialize opens the pipe, so it must run before notifications can arrive; Stop only
            // detaches the handler and leaves the pipe open.
            _notifier.Initialize();

            _notifier.NotificationReceived += OnNotificationReceived;
        }

        public void Stop()
        {
            _logger.Information("Stopping VPN notification controller");

            _notifier.NotificationReceived -= OnNotificationReceived;
        }

        private void OnNotificationReceived(object sender, TriggerEventArgs e)
        {
            // The pair keeps the filtered trigger together with its strategy, since a filter may
            // return a trigger other than the one received.
            ApplyFilters(e.Trigger)
                   .Select(trigger => _factory.Create(trigger).AsMaybe()
                       .Select(strategy => (strategy, trigger)))
                   .Match(
                       some =>
                       {
                           _logger.Information("Publishing notification trigger {TriggerName} to strategy {StrategyName}", e.Trigger.Name, some.strategy.Name);
                           some.strategy.Publish(some.trigger);
                       },
                       () =>
                       {
                           _logger.Warning("Cannot publish the trigger {TriggerName}", e.Trigger.Name);
                       });
        }

        private Maybe<Trigger> ApplyFilters(Maybe<Trigger> trigger)
        {
            // Each filter sees the previous filter's output, starting from the received trigger;
            // once one returns None, the later filters are not called.
            return _filters.Aggregate(trigger, (t, f) => t.Select(f.Filter));
        }
    }
}
