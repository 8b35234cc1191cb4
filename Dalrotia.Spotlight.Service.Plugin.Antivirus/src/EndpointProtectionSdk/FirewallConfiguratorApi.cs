/*
 * Wraps the endpoint protection SDK's firewall configurator so callers get Result values, running
 * each call through IEpSdkApi.Invoke or, for trusted operations, InvokeAsTrusted with a
 * configurator built on that call's message recorder. One cached configurator is created in the
 * constructor, or on a later Connected event if that fails, and its ConfigurationChanged and
 * IdsChanged events are re-raised from this class. Engine enable/disable and the auto-allow
 * setting are stored as postponed delegates when they fail with NotConnected, and OnReconnected
 * replays them after a later Connected event. Until the cached instance exists, every non-trusted
 * call throws NotConnectedException inside its Invoke delegate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using DryIocAttributes;
using MessageRpc.Net;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(IFirewallConfiguratorApi))]
    internal sealed class FirewallConfiguratorApi : IFirewallConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;

        /// <summary>
        /// Cached configurator used by all non-trusted calls; null until creation succeeds, and
        /// assigned only by the constructor or by OnConnected.
        /// </summary>
        private IFirewallConfigurator _firewallConfigurator;
        /// <summary>
        /// One slot shared by enable and disable, so only the most recently postponed toggle
        /// survives to be replayed.
        /// </summary>
        private Action _postponedEngineToggle;
        /// <summary>
        /// Pending SetAutoAllowTrustedApps call with its captured state. It is kept apart from the
        /// engine toggle so both can be replayed after one reconnect.
        /// </summary>
        private Action _postponedAutoAllowTrustedApps;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallConfiguratorApi>(Dalrotia.Spotlight.Common.Utils.Logging.Component.Service);

        public FirewallConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;

            // OnConnected is attached only when creation fails here. If the first attempt succeeds,
            // OnReconnected replays the postponed actions instead.
            _firewallConfigurator = CreateFirewallConfiguratorInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected += OnReconnected;
                    return instance;
                },
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    // The field is left null here. Trusted calls still work meanwhile because they
                    // never touch the cached instance.
                    error.Log(_logger, "Failed to create FirewallConfigurator instance.");
                    return null;
                });
        }

        public event EventHandler ConfigurationChanged;

        public event EventHandler IdsChanged;

        /// <summary>
        /// Runs on a fresh configurator bound to the trusted call's message recorder, so it works
        /// even while the cached instance is null. A NotConnected failure is turned into success
        /// after a retry is stored in the postponed slot; any other error is returned unchanged.
        /// </summary>
        public Result<bool, EpSdkError> EnableEngineAsTrusted()
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
                {
                    new FirewallConfigurator(messageRecorder).Enabled = true;
                    // Clearing on success keeps an older postponed toggle from being replayed on
                    // the next reconnect and undoing this one. For example, a postponed Disable
                    // followed by a successful Enable leaves nothing to replay.
                    Interlocked.Exchange(ref _postponedEngineToggle, null);
                    return true;
                })
                .MatchError(error =>
                {
                    if (error.Code != ReturnCode.NotConnected)
                    {
                        return error;
                    }

                    // The replayed delegate calls this method again. If the SDK is still not
                    // connected, it postpones itself once more, and its Result is discarded.
                    Interlocked.Exchange(ref _postponedEngineToggle, () => EnableEngineAsTrusted());
                    // Reports true although nothing has been applied yet, so callers cannot tell a
                    // postponed toggle from an applied one.
                    return true;
                });
        }

        /// <summary>
        /// Mirror of EnableEngineAsTrusted that writes false. Because it uses the same postponed
        /// slot, a postponed disable replaces a postponed enable and vice versa.
        /// </summary>
        public Result<bool, EpSdkError> DisableEngineAsTrusted()
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
                {
                    new FirewallConfigurator(messageRecorder).Enabled = false;
                    Interlocked.Exchange(ref _postponedEngineToggle, null);
                    return true;
                })
                .MatchError(error =>
                {
                    if (error.Code != ReturnCode.NotConnected)
                    {
                        return error;
                    }

                    Interlocked.Exchange(ref _postponedEngineToggle, () => DisableEngineAsTrusted());
                    return true;
                });
        }

        public Result<string, EpSdkError> GetConnectionName()
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.GetConnectionName());
        }

        public Result<bool, EpSdkError> GetAutoAllowTrustedApps()
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.AutoAllowKnownApps);
        }

        /// <summary>
        /// Unlike the engine toggle, this goes through the cached instance with plain Invoke.
        /// Success drops any pending retry; a NotConnected error stores a retry carrying the
        /// requested state and reports true.
        /// </summary>
        public Result<bool, EpSdkError> SetAutoAllowTrustedApps(bool state)
        {
            return _epSdkApi.Invoke(() =>
                {
                    FirewallConfiguratorInstance.AutoAllowKnownApps = state;
                    Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, null);
                    return true;
                })
                .MatchError(error =>
                {
                    if (error.Code != ReturnCode.NotConnected)
                    {
                        return error;
                    }

                    // The lambda captures state, and each new postponement replaces the previous
                    // one, so the replay applies the value asked for most recently.
                    var postponedAction = new Action(() => SetAutoAllowTrustedApps(state));
                    Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, postponedAction);
                    return true;
                });
        }

        public Result<bool, EpSdkError> GetAutoBlockIntruders()
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.IdsOptions.AutoBlockIntruders);
        }

        /// <summary>
        /// IdsOptions is read and assigned as a whole. The current options are therefore fetched
        /// first, and only AutoBlockIntruders is changed before the same object is written back, so
        /// the other IDS options keep the values just read.
        /// </summary>
        public Result<bool, EpSdkError> SetAutoBlockIntruders(bool state)
        {
            return _epSdkApi.Invoke(() =>
            {
                var idsOptions = FirewallConfiguratorInstance.IdsOptions;
                idsOptions.AutoBlockIntruders = state;
                FirewallConfiguratorInstance.IdsOptions = idsOptions;
                return true;
            });
        }

        public Result<List<FirewallRule>, EpSdkError> GetRules()
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.GetRules());
        }

        public Result<List<IdsRule>, EpSdkError> IdsGetRules()
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.IdsGetRules());
        }

        public Result<string, EpSdkError> IdsGetRuleDetails(string ruleId)
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.IdsGetRuleDetails(ruleId));
        }

        public Result<bool, EpSdkError> IdsClearRules()
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.IdsClearRules();
                return true;
            });
        }

        public Result<string, EpSdkError> GetRuleDetails(string ruleId)
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.GetRuleDetails(ruleId));
        }

        /// <summary>
        /// Single-rule operations such as this one, UpdateRule, IdsAddRule and RemoveRule wrap
        /// their argument in a one-element list because the configurator methods take batches.
        /// </summary>
        public Result<bool, EpSdkError> AddRule(FirewallRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.AddRules(new List<FirewallRule> {rule});
                return true;
            });
        }

        public Result<bool, EpSdkError> UpdateRule(FirewallRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.UpdateRules(new List<FirewallRule> {rule});
                return true;
            });
        }

        public Result<bool, EpSdkError> IdsAddRule(IdsRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.IdsAddRules(new List<IdsRule> {rule});
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveRule(string ruleId)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.RemoveRules(new List<string> {ruleId});
                return true;
            });
        }

        public Result<bool, EpSdkError> ClearRules()
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.ClearRules();
                return true;
            });
        }

        public Result<bool, EpSdkError> IdsRemoveRules(List<string> ruleIds)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.IdsRemoveRules(ruleIds);
                return true;
            });
        }

        public Result<bool, EpSdkError> IdsValidateRemoteAddress(string remoteAddress)
        {
            return _epSdkApi.Invoke(() => FirewallConfiguratorInstance.IdsValidateRemoteAddr(remoteAddress));
        }

        public Result<bool, EpSdkError> ApplyInspectAnswer(InspectAnswer answer)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.ApplyInspectAnswer(answer);
                return true;
            });
        }

        /// <summary>
        /// Unlike ApplyInspectAnswer, which needs the cached instance, this builds a configurator
        /// on the trusted message recorder for this call only.
        /// </summary>
        public Result<bool, EpSdkError> ApplyInspectAnswerAsTrusted(InspectAnswer answer)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                new FirewallConfigurator(messageRecorder).ApplyInspectAnswer(answer);
                return true;
            });
        }

        /// <summary>
        /// Runs on each Connected event while creation keeps failing. After a failure the handler
        /// stays attached, so the next Connected event retries.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _firewallConfigurator = CreateFirewallConfiguratorInstance().Match(
                instance =>
                {
                    // Swapping handlers stops creation from being repeated on later connections;
                    // from then on only postponed actions are replayed.
                    _epSdkApi.Connected -= OnConnected;
                    _epSdkApi.Connected += OnReconnected;
                    return instance;
                },
                error =>
                {
                    _logger.Error("Failed to create FirewallConfigurator instance");
                    return null;
                });

            if (_firewallConfigurator == null)
            {
                return;
            }

            // OnReconnected is attached only now, so it is called directly to flush actions that
            // were postponed before this connection.
            OnReconnected(sender, e);
        }

        /// <summary>
        /// Each Interlocked.Exchange takes the delegate and clears the slot in one step, so a
        /// postponed delegate runs at most once even if a new request or another replay races with
        /// this one. Null slots are skipped, and the engine toggle replays before the auto-allow
        /// setting.
        /// </summary>
        private void OnReconnected(object sender, EventArgs e)
        {
            Interlocked.Exchange(ref _postponedEngineToggle, null)?.Invoke();
            Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, null)?.Invoke();
        }

        /// <summary>
        /// Creation runs inside Invoke so failures come back as an EpSdkError. The client must be
        /// the concrete EppClient, or the cast throws inside that delegate.
        /// </summary>
        private Result<IFirewallConfigurator, EpSdkError> CreateFirewallConfiguratorInstance()
        {
            return _epSdkApi.Invoke<IFirewallConfigurator>(() =>
            {
                var instance = new FirewallConfigurator((EppClient)_epSdkClient);
                // The lambdas read this class's event fields at raise time, so subscribers added
                // after creation are still notified. The SDK object is passed on as sender.
                instance.ConfigurationChanged +=
                    (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                instance.IdsChanged +=
                    (sender, args) => IdsChanged?.Invoke(sender, args);
                return instance;
            });
        }

        /// <summary>
        /// Throwing here, inside the delegates handed to Invoke, turns use before creation into a
        /// NotConnectedException rather than a null dereference.
        /// </summary>
        private IFirewallConfigurator FirewallConfiguratorInstance
        {
            get
            {
                if (_firewallConfigurator == null)
                {
                    throw new NotConnectedException();
                }

                return _firewallConfigurator;
            }
        }
    }
}
