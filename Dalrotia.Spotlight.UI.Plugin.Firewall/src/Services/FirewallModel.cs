/*
 * Adapts a firewall service client into a UI-facing model with reactive feeds for firewall status,
 * networks, app rules and IP rules, plus synchronous commands that call the client and turn each
 * response into a bool, Maybe or result value, logging a warning on most failures. Status merges
 * manual refreshes with the client's StatusChanged event and drops repeated values. Each list feed
 * owns a DynamicData cache. Subscribing to a feed hooks client events that reload the whole cache,
 * and app and IP rules also get an initial load on the injected scheduler. The Refresh methods
 * push into subjects that only those feed pipelines read, so a refresh reaches a cache only while
 * its feed is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Response;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Services;
using Dalrotia.Spotlight.UI.Common.UAC;
using DynamicData;
using DynamicData.Binding;
using DryIocAttributes;
using Serilog;
using FirewallUsedArgs = Dalrotia.Spotlight.Common.Interface.Arguments.FirewallUsedArgs;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Services
{
    /// <summary>
    /// Registered with the DryIoc container under IFirewallModel, so consumers receive it through
    /// that interface.
    /// </summary>
    [ExportEx(typeof(IFirewallModel))]
    internal sealed class FirewallModel : IFirewallModel, IDisposable
    {
        private readonly IFirewallServiceClient _client;
        private readonly ITelemetryServiceClient _telemetry;
        private readonly IConditionAwaiter _conditionAwaiter;
        private readonly IUserAccountControl _userAccountControl;
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallModel>();
        /// <summary>
        /// Manual refresh channels. Each subject is merged into one feed pipeline, and a value sent
        /// with no subscriber is dropped.
        /// </summary>
        private readonly Subject<bool?> _statusUpdates = new Subject<bool?>();
        private readonly Subject<Unit> _networkUpdates = new Subject<Unit>();
        private readonly Subject<List<Rule>> _ruleUpdates = new Subject<List<Rule>>();
        private readonly Subject<List<IpRule>> _ipRuleUpdates = new Subject<List<IpRule>>();
        /// <summary>
        /// Networks are keyed by NetworkId, so a list that repeats an id keeps only one entry in
        /// the cache.
        /// </summary>
        private readonly SourceCache<Network, Guid> _networkCache = new SourceCache<Network, Guid>(x => x.NetworkId);
        /// <summary>
        /// App rules are keyed by AppPath rather than by a rule id, so rules sharing a path
        /// collapse into one cache entry when loaded.
        /// </summary>
        private readonly SourceCache<Rule, string> _ruleCache = new SourceCache<Rule, string>(x => x.AppPath);
        private readonly SourceCache<IpRule, string> _ipRuleCache = new SourceCache<IpRule, string>(x => x.Id);

        /// <summary>
        /// The scheduler is resolved by the contract name "TaskScheduler" and is only used to run
        /// the first GetRules and GetIpRules calls away from the subscribing thread.
        /// </summary>
        public FirewallModel(IFirewallServiceClient client,
                             ITelemetryServiceClient telemetry,
                             IConditionAwaiter conditionAwaiter,
                             IUserAccountControl userAccountControl,
                             [ImportEx("TaskScheduler")] IScheduler taskScheduler)
        {
            _client = client;
            _telemetry = telemetry;
            _conditionAwaiter = conditionAwaiter;
            _userAccountControl = userAccountControl;

            // A null EventArgs becomes a null status. DistinctUntilChanged stops a RefreshStatus
            // that returns the same value as the last event from emitting again, for example true
            // followed by true.
            StatusFeed = _statusUpdates
                .Merge(Observable
                           .FromEventPattern<FirewallStateArgs>(_client, "StatusChanged")
                           .Select(args => args.EventArgs?.IsRunning))
                .DistinctUntilChanged()
                .ReplayLatest()
                .RefCount();

            // The strings produced by these three feeds only label the debug log entry written by
            // updateFeed.
            var configurationChangedFeed = Observable.FromEventPattern(_client, "ConfigurationChanged").Select(e => "Configuration changed");
            var firewallAppInspectedFeed = Observable.FromEventPattern(_client, "FirewallAppInspected").Select(e => "Firewall app inspected");
            // Only a true status triggers a rule reload, because GetValueOrDefault turns both
            // false and null into false.
            var statusFeed = StatusFeed.Where(isActive => isActive.GetValueOrDefault()).Select(e => "Firewall enabled");

            // Nothing runs until RulesFeed subscribes. GetRules is then called synchronously on
            // whichever thread raised the client event. Subscribing also attaches to StatusFeed.
            var updateFeed = configurationChangedFeed
                .Merge(statusFeed)
                .Merge(firewallAppInspectedFeed)
                .Do(source => _logger.Debug("{Source}. Updating list of app rules", source))
                .Select(e => GetRules());

            // Only the subjects and caches are disposed with the model. The feed subscriptions are
            // released by disposing what their subscribers hold.
            _disposable.AddRange(_statusUpdates,
                                 _networkUpdates,
                                 _networkCache,
                                 _ruleUpdates,
                                 _ruleCache,
                                 _ipRuleUpdates,
                                 _ipRuleCache);

            // Exposes the client's ConfigurationChanged event as plain Unit ticks, with the debug
            // label dropped.
            ConfigurationChangedFeed = configurationChangedFeed.Select(_ => Unit.Default);

            // No network list is loaded when this feed is subscribed. The cache fills only after
            // RefreshNetworks or a NetworkProfileChangeFinished event makes the client refresh,
            // and the list then arrives separately through NetworkListReady.
            NetworksFeed = Observable
                .Create<IChangeSet<Network, Guid>>(observer =>
                {
                    // The returned CompositeDisposable unhooks both client events and the cache
                    // connection when the subscriber disposes.
                    return new CompositeDisposable(
                        _networkUpdates
                            .Merge(Observable
                                .FromEventPattern<NetworkCategoryChangeFinishedArgs>(_client, "NetworkProfileChangeFinished")
                                .Select(e => Unit.Default))
                            .Subscribe(e => { _client.RefreshCurrentNetworks(); }),
                        Observable
                            .FromEventPattern<NetworkListArgs>(_client, "NetworkListReady")
                            .Select(args => args.EventArgs.Networks)
                            .Do(networks => _logger.Debug("Firewall network list received. List count: {Count}",
                                                          networks?.Count))
                            .Where(networks => networks != null)
                            .Subscribe(networks => _networkCache.Edit(updater => updater.Load(networks))),
                        _networkCache
                            .Connect()
                            .Subscribe(observer));
                })
                .RefCount();

            // Concat subscribes to updateFeed only after the initial scheduled GetRules completes.
            // Client events raised during that first fetch are therefore not seen, but an earlier
            // initial result can never overwrite a later update. RefreshRules values merge in at
            // any time.
            RulesFeed = Observable
                .Create<IChangeSet<Rule, string>>(observer =>
                {
                    return new CompositeDisposable(
                        _ruleUpdates
                            .Merge(Observable
                                       .Start(GetRules, taskScheduler)
                                       .Concat(updateFeed))
                            .Subscribe(rules => _ruleCache.Edit(updater => updater.Load(rules))),
                        _ruleCache
                            .Connect()
                            .Subscribe(observer));
                })
                .RefCount();

            // Same shape as RulesFeed, except that reloads are driven by
            // IntruderProtectionConfigurationChanged. Each result replaces the whole IP rule
            // cache.
            IpRulesFeed = Observable
                .Create<IChangeSet<IpRule, string>>(observer =>
                {
                    return new CompositeDisposable(
                        _ipRuleUpdates
                            .Merge(Observable
                                       .Start(GetIpRules, taskScheduler)
                                       .Concat(Observable
                                                   .FromEventPattern<DefaultArgs>(_client, "IntruderProtectionConfigurationChanged")
                                                   .Do(e =>
                                                   {
                                                       _logger.Debug("Configuration changed. Updating list of ip rules.");
                                                   })
                                                   .Select(e => GetIpRules())))
                            .Subscribe(rules => _ipRuleCache.Edit(updater => updater.Load(rules))),
                        _ipRuleCache
                            .Connect()
                            .Subscribe(observer));
                })
                .RefCount();
        }

        /// <summary>
        /// Feeds built once in the constructor. The list feeds emit change sets from their caches,
        /// starting with the current contents when connected.
        /// </summary>
        public IObservable<Unit> ConfigurationChangedFeed { get; }
        public IObservable<bool?> StatusFeed { get; }
        public IObservable<IChangeSet<Network, Guid>> NetworksFeed { get; }
        public IObservable<IChangeSet<Rule, string>> RulesFeed { get; }
        public IObservable<IChangeSet<IpRule, string>> IpRulesFeed { get; }

        /// <summary>
        /// Queries the status synchronously on the caller's thread. A failed query pushes null,
        /// which StatusFeed emits unless the last value was also null.
        /// </summary>
        public void RefreshStatus()
        {
            _statusUpdates.OnNext(GetStatus());
        }

        /// <summary>
        /// Only signals the network pipeline, which asks the client to refresh. The actual list
        /// arrives later through NetworkListReady.
        /// </summary>
        public void RefreshNetworks()
        {
            _networkUpdates.OnNext(Unit.Default);
        }

        /// <summary>
        /// Fetches synchronously on the caller's thread. If RulesFeed has no subscriber, the result
        /// is discarded.
        /// </summary>
        public void RefreshRules()
        {
            _ruleUpdates.OnNext(GetRules());
        }

        public void RefreshIpRules()
        {
            _ipRuleUpdates.OnNext(GetIpRules());
        }

        /// <summary>
        /// Returns true without contacting the service to change state when the firewall is already
        /// on. See ToggleStatus.
        /// </summary>
        public bool TurnOn()
        {
            return ToggleStatus(true);
        }

        public bool TurnOff()
        {
            return ToggleStatus(false);
        }

        /// <summary>
        /// A change needs user elevation. A declined prompt returns false and re-requests the
        /// network list, so the cache reloads the service's current categories. The success path
        /// does not refresh, because the feed reloads on NetworkProfileChangeFinished.
        /// </summary>
        public bool SetNetworkCategory(Guid networkId, NetworkCategory category)
        {
            if (_userAccountControl.ConfirmElevation())
            {
                var response = _client.SetNetworkCategory(new NetworkCategoryArgs
                {
                    NetworkId = networkId,
                    Category = category
                });

                if (response.IsSuccess())
                {
                    return true;
                }

                _logger.Warning("Failed to set {Category} category for Network Id {Id}", category, networkId);
                return false;
            }
            RefreshNetworks();
            return false;
        }

        /// <summary>
        /// The firewall is turned on only if the condition wait reports an endpoint protection
        /// provider. Otherwise TurnOn is skipped and false is returned.
        /// </summary>
        public async Task<bool> TurnOnEndpointProtectionFirewallAsync()
        {
            var isEndpointFirewall = await _conditionAwaiter.AwaitAsync(
                IsEndpointProtectionFirewall, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(1));

            return isEndpointFirewall && TurnOn();
        }

        /// <summary>
        /// Checks the provider once with no waiting, unlike the async turn-on. TurnOff runs only
        /// when that check passes.
        /// </summary>
        public bool TurnOffEndpointProtectionFirewall()
        {
            return IsEndpointProtectionFirewall() && TurnOff();
        }

        /// <summary>
        /// Returns an empty string on failure, so callers cannot tell a failed call from an empty
        /// connection name.
        /// </summary>
        public string GetConnectionName()
        {
            var response = _client.GetConnectionName();
            if (response.IsSuccess())
            {
                return response.ConnectionName;
            }

            _logger.Warning("Failed to get connection name. Response is: {Response}", response.Response);
            return string.Empty;
        }

        /// <summary>
        /// There are three outcomes: a failed call logs and returns default(Maybe), a successful
        /// call with no details logs and returns that empty Maybe, and otherwise the details are
        /// returned.
        /// </summary>
        public Maybe<RuleDetails> GetRuleDetails(string ruleId)
        {
            var response = _client.GetRuleDetails(new RuleDetailsArgs { RuleId = ruleId });
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to get app rule details for rule ID {RuleId}. Response {Response}",
                                ruleId,
                                response.Response);
                return default(Maybe<RuleDetails>);
            }

            response
                .RuleDetails
                .MatchNone(() => _logger.Warning("Failed to get app rule details: no details available"));
            return response.RuleDetails;
        }

        /// <summary>
        /// Does not touch the rule cache. The list updates only through the RulesFeed triggers or
        /// RefreshRules.
        /// </summary>
        public bool AddRule(string path, RuleAction ruleAction)
        {
            var response = _client.AddRule(new AddAppRuleArgs { Path = path, RuleAction = ruleAction });
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to add app rule for {Path}. Response is: {Response}", path, response.Response);
            return false;
        }

        public bool UpdateRule(string ruleId, RuleAction action)
        {
            var response = _client.UpdateRule(new UpdateRuleArgs { RuleId = ruleId, RuleAction = action });
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to update app rule {RuleId}. Response is: {Response}", ruleId, response.Response);
            return false;
        }

        public bool RemoveRule(string ruleId)
        {
            var response = _client.RemoveRule(new RemoveRuleArgs { RuleId = ruleId });
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to remove app rule {RuleId}. Response is: {Response}", ruleId, response.Response);
            return false;
        }

        /// <summary>
        /// Like the other app rule commands, this leaves the cache to be reloaded by the feed's
        /// event sources.
        /// </summary>
        public bool ClearRules()
        {
            var response = _client.ClearRules();
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to clear app rules. Response is: {Response}", response.Response);
            return false;
        }

        public Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId)
        {
            var response = _client.GetIpRuleDetails(new RuleDetailsArgs { RuleId = ruleId });
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to get app rule details for rule ID {RuleId}. Response {Response}",
                                ruleId,
                                response.Response);
                return default(Maybe<IpRuleDetails>);
            }

            response
                .RuleDetails
                .MatchNone(() => _logger.Warning("Failed to get app rule details: no details available"));
            return response.RuleDetails;
        }

        /// <summary>
        /// Switches on the raw response code rather than IsSuccess. Done refreshes the IP rules and
        /// reports success, DuplicateObject reports AlreadyExist without logging or refreshing, and
        /// every other code is logged and mapped to Error.
        /// </summary>
        public AddIpRuleResult AddIpRule(string ipAddress, RuleAction action)
        {
            var response = _client.AddIpRule(new AddIpRuleArgs {IpAddress = ipAddress, RuleAction = action});
            switch (response.Response)
            {
                case EResponse.Done:
                    RefreshIpRules();
                    return AddIpRuleResult.Success;

                case EResponse.DuplicateObject:
                    return AddIpRuleResult.AlreadyExist;

                default:
                    _logger.Warning("Failed to add IP rule for {IPAddress}. Response is: {Response}",
                                    ipAddress,
                                    response.Response);
                    return AddIpRuleResult.Error;
            }
        }

        /// <summary>
        /// On success the full IP rule list is refetched so the cache shows the changed action.
        /// </summary>
        public bool UpdateIpRule(string ruleId, RuleAction action)
        {
            var response = _client.UpdateIpRule(new UpdateRuleArgs {RuleId = ruleId, RuleAction = action});
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to update IP rule {RuleId}. Response is: {Response}",
                                ruleId,
                                response.Response);
                return false;
            }

            RefreshIpRules();
            return true;
        }

        /// <summary>
        /// On success only the cache entry keyed by ruleId is removed locally, with no refetch.
        /// This matches when ruleId equals the IpRule.Id used as the cache key.
        /// </summary>
        public bool RemoveIpRule(string ruleId)
        {
            var response = _client.RemoveIpRule(new RemoveRuleArgs{RuleId = ruleId});
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to remove IP rule {RuleId}. Response is: {Response}",
                    ruleId,
                    response.Response);
                return false;
            }

            _ipRuleCache.Remove(ruleId);
            return true;
        }

        /// <summary>
        /// Any failed response maps to Maybe.None after logging.
        /// </summary>
        public Maybe<FirewallSettings> GetSettings()
        {
            var response = _client.GetSettings();
            if (response.IsSuccess())
            {
                return response.Settings;
            }

            _logger.Warning("Failed to get Firewall settings. Response is: {Response}", response.Response);
            return Maybe.None;
        }

        /// <summary>
        /// Returns the service's success flag and does not refresh any feed.
        /// </summary>
        public bool SetAutoAllowTrustedApps(bool state)
        {
            var response = _client.SetAutoAllowTrustedApps(new FirewallSettingArgs {IsEnabled = state});
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to set AutoAllowTrustedApps setting. Response is: {Response}", response.Response);
            return false;
        }

        /// <summary>
        /// Same pattern as SetAutoAllowTrustedApps, applied to the intruder blocking setting.
        /// </summary>
        public bool SetAutoBlockIntruders(bool state)
        {
            var response = _client.SetAutoBlockIntruders(new FirewallSettingArgs {IsEnabled = state});
            if (response.IsSuccess())
            {
                return true;
            }

            _logger.Warning("Failed to set AutoBlockIntruders setting. Response is: {Response}", response.Response);
            return false;
        }

        /// <summary>
        /// On success the IP rule list is refetched, so the cache ends up matching the service
        /// state.
        /// </summary>
        public bool ClearIpRules()
        {
            var response = _client.ClearIpRules();
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to clear intruder protection rules. Response is: {Response}", response.Response);
                return false;
            }

            RefreshIpRules();
            return true;
        }

        /// <summary>
        /// Disposes the subjects and caches registered in the constructor.
        /// </summary>
        public void Dispose()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// A failed call and a null list both return an empty list. Since the feeds Load this
        /// result, a failed fetch empties the displayed app rules.
        /// </summary>
        private List<Rule> GetRules()
        {
            var response = _client.GetRules();
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to get app rules. Response {Response}", response.Response);
                return new List<Rule>();
            }

            if (response.Rules == null)
            {
                _logger.Warning("Failed to get app rules: rules list is empty");
                return new List<Rule>(0);
            }

            return response.Rules;
        }

        /// <summary>
        /// Same fallbacks as GetRules, so a failed fetch also clears the IP rule cache when the
        /// result is loaded.
        /// </summary>
        private List<IpRule> GetIpRules()
        {
            var response = _client.GetIpRules();
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to get app rules. Response {Response}", response.Response);
                return new List<IpRule>();
            }

            if (response.Rules == null)
            {
                _logger.Warning("Failed to get app rules: rules list is empty");
                return new List<IpRule>(0);
            }

            return response.Rules;
        }

        /// <summary>
        /// If the service already reports the requested state, this returns true with no telemetry
        /// and no state change. Otherwise usage telemetry is sent before the change is attempted,
        /// whatever the outcome, and the result is the success of SetFirewallState.
        /// </summary>
        private bool ToggleStatus(bool newStatus)
        {
            var currentStatus = _client.GetStatus().IsActive;
            if (newStatus == currentStatus)
            {
                return true;
            }

            _telemetry.FirewallUsed(new FirewallUsedArgs { TurnedOn = newStatus });

            var arguments = new FirewallStateArgs { IsRunning = newStatus };
            return _client.SetFirewallState(arguments).IsSuccess();
        }

        /// <summary>
        /// Returns null when the status query fails, so callers can tell an unknown state from
        /// false.
        /// </summary>
        private bool? GetStatus()
        {
            var response = _client.GetStatus();
            if (!response.IsSuccess())
            {
                _logger.Warning("Failed to get firewall status. Response {Response}", response.Response);
                return default(bool?);
            }

            return response.IsActive;
        }

        /// <summary>
        /// Returns null when the provider query fails.
        /// </summary>
        private FirewallProviderType? GetProviderType()
        {
            var response = _client.GetFirewallProvider();
            if (!response.IsSuccess())
            {
                return default(FirewallProviderType?);
            }

            return response.ProviderType;
        }

        /// <summary>
        /// A null provider compares unequal to EndpointProtection, so a failed provider query
        /// counts as false.
        /// </summary>
        private bool IsEndpointProtectionFirewall()
        {
            var currentProvider = GetProviderType();
            var endpointProtectionProvider = FirewallProviderType.EndpointProtection;

            return currentProvider == endpointProtectionProvider;
        }
    }
}
