/*
 * Exposes the endpoint protection SDK's firewall and IDS settings through the plugin's
 * IFirewallConfiguratorApi, returning every outcome as a Result with an EpSdkError. Most calls run
 * through _epSdkApi.Invoke against one shared configurator. The AsTrusted calls instead build a
 * separate configurator over the recorder that InvokeAsTrusted supplies. The constructor creates
 * the shared configurator; if that fails, OnConnected retries on each Connected event and then
 * hands over to OnReconnected. Engine toggles and auto-allow changes refused with AccessDenied are
 * stored as delegates and replayed by OnReconnected on the next connect. Helpers copy rule fields
 * and cast enums between plugin and SDK types.
 */
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FirewallRule = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallRule;
using InspectAnswer = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.InspectAnswer;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal sealed class FirewallConfiguratorApi : IFirewallConfiguratorApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<FirewallConfiguratorApi>(Component.AntivirusPlugin);

        /// <summary>
        /// _epSdkApi runs each SDK call and raises Connected; _epSdkClient is used only to build
        /// the shared configurator, after a cast to EppClient.
        /// </summary>
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;

        /// <summary>
        /// Null until creation succeeds. It is written by the constructor and OnConnected, and
        /// public calls read it only through FirewallConfiguratorInstance.
        /// </summary>
        private IFirewallConfigurator _firewallConfigurator;

        /// <summary>
        /// Settings that failed with AccessDenied are parked here and replayed on the next connect;
        /// Interlocked.Exchange keeps only the latest request, so a later call overwrites an
        /// earlier one.
        /// </summary>
        private Action _postponedEngineToggle;
        /// <summary>
        /// Pending SetAutoAllowTrustedApps call. It follows the same latest-wins rule as the engine
        /// toggle and is cleared by any direct success.
        /// </summary>
        private Action _postponedAutoAllowTrustedApps;

        public FirewallConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            // The Result decides which Connected handler is subscribed. With an instance, later
            // connects only need to replay queued settings; without one, the next connect must try
            // creation again.
            _firewallConfigurator = CreateFirewallConfiguratorInstance()
                                            .Match(instance =>
                                            {
                                                _epSdkApi.Connected += OnReconnected;
                                                return instance;
                                            }, error =>
                                            {
                                                _epSdkApi.Connected += OnConnected;
                                                error.Log(_logger, "Failed to create FirewallConfigurator instance.");
                                                return null;
                                            });
        }

        public event EventHandler ConfigurationChanged;

        public event EventHandler IdsChanged;

        public Result<bool, EpSdkError> EnableEngineAsTrusted()
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
                {
                    // The recorder must be a MessageRecorder or the cast throws. This separate
                    // configurator, not the shared one, carries the trusted change.
                    var firewallConfigurator = new FirewallConfigurator((MessageRecorder)messageRecorder);
                    firewallConfigurator.Enabled = true;
                    // A direct success discards any queued toggle, so an earlier deferred disable
                    // cannot undo this enable on the next connect.
                    Interlocked.Exchange(ref _postponedEngineToggle, null);
                    return true;
                })
                .MatchError(error =>
                {
                    // Only AccessDenied is deferred; any other error goes back to the caller
                    // unchanged.
                    if (error.Code != ReturnCode.AccessDenied)
                        return error;

                    // attempt to enable on next connect
                    Interlocked.Exchange(ref _postponedEngineToggle, () => EnableEngineAsTrusted());
                    // Reports success although the engine state has not changed yet; the change
                    // happens only when it is replayed on the next connect.
                    return true;
                });
        }

        public Result<bool, EpSdkError> DisableEngineAsTrusted()
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
                {
                    var firewallConfigurator = new FirewallConfigurator((MessageRecorder)messageRecorder);
                    firewallConfigurator.Enabled = false;
                    Interlocked.Exchange(ref _postponedEngineToggle, null);
                    return true;
                })
                .MatchError(error =>
                {
                    // When OnReconnected replays this method, a second AccessDenied simply queues
                    // it again for the following connect.
                    if (error.Code != ReturnCode.AccessDenied)
                        return error;

                    // attempt to disable on next connect
                    Interlocked.Exchange(ref _postponedEngineToggle, () => DisableEngineAsTrusted());
                    return true;
                });
        }

        /// <summary>
        /// FirewallConfiguratorInstance is read inside the Invoke lambda, so with no shared
        /// instance the NotConnectedException is thrown within Invoke rather than before it.
        /// </summary>
        public Result<string, EpSdkError> GetConnectionName()
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.GetConnectionName());
        }

        public Result<bool, EpSdkError> GetAutoAllowTrustedApps()
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.AutoAllowKnownApps);
        }

        public Result<bool, EpSdkError> SetAutoAllowTrustedApps(bool state)
        {
            return _epSdkApi.Invoke(() =>
                {
                    FirewallConfiguratorInstance.AutoAllowKnownApps = state;
                    // Clearing after the assignment drops a stale queued value. For example, a
                    // deferred false no longer overwrites this true on reconnect.
                    Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, null);
                    return true;
                })
                .MatchError(error =>
                {
                    // AccessDenied queues this call with its captured state and still reports
                    // true; other errors are returned.
                    if (error.Code != ReturnCode.AccessDenied)
                        return error;

                    // attempt to set on next connect
                    Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, () => SetAutoAllowTrustedApps(state));
                    return true;
                });
        }

        public Result<bool, EpSdkError> GetAutoBlockIntruders()
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.IdsOptions.AutoBlockIntruders);
        }

        /// <summary>
        /// Unlike SetAutoAllowTrustedApps, an AccessDenied here is returned as an error and nothing
        /// is queued.
        /// </summary>
        public Result<bool, EpSdkError> SetAutoBlockIntruders(bool state)
        {
            return _epSdkApi.Invoke(() =>
                {
                    // Reads the whole options value, changes one flag and assigns it back, so the
                    // other IDS options keep their current values.
                    var idsOptions = FirewallConfiguratorInstance.IdsOptions;
                    idsOptions.AutoBlockIntruders = state;
                    FirewallConfiguratorInstance.IdsOptions = idsOptions;
                    return true;
                });
        }

        /// <summary>
        /// ToList runs inside the lambda, so the SDK rules are fetched and converted while still
        /// inside Invoke rather than lazily after it returns.
        /// </summary>
        public Result<List<FirewallRule>, EpSdkError> GetRules()
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.GetRules()
                    .Select(x => ToAntivirusFirewallRule(x))
                    .ToList());
        }

        /// <summary>
        /// Fetched and materialized inside Invoke, as in GetRules.
        /// </summary>
        public Result<List<IpRule>, EpSdkError> IdsGetRules()
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.IdsGetRules()
                    .Select(x => ToAntivirusIdsRule(x))
                    .ToList());
        }

        public Result<string, EpSdkError> IdsGetRuleDetails(string ruleId)
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.IdsGetRuleDetails(ruleId));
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
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.GetRuleDetails(ruleId));
        }

        public Result<bool, EpSdkError> AddRule(FirewallRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                // The SDK takes a batch, so the converted rule is wrapped in a one-element list.
                FirewallConfiguratorInstance.AddRules(new List<global::Dalrotia.EndpointProtection.FirewallRule> { ToSdkFirewallRule(rule) });
                return true;
            });
        }

        public Result<bool, EpSdkError> UpdateRule(FirewallRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.UpdateRules(new List<global::Dalrotia.EndpointProtection.FirewallRule> { ToSdkFirewallRule(rule) });
                return true;
            });
        }

        public Result<bool, EpSdkError> IdsAddRule(IpRule rule)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.IdsAddRules(new List<IdsRule> { ToIdsRule(rule) });
                return true;
            });
        }

        public Result<bool, EpSdkError> RemoveRule(string ruleId)
        {
            return _epSdkApi.Invoke(() =>
            {
                // Removal is by id only, again sent as a one-element batch.
                FirewallConfiguratorInstance.RemoveRules(new List<string> { ruleId });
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
                // The caller's list is passed straight to the SDK without conversion.
                FirewallConfiguratorInstance.IdsRemoveRules(ruleIds);
                return true;
            });
        }

        /// <summary>
        /// The SDK's answer becomes the Ok value, so an invalid address yields Ok(false). An error
        /// means the check itself failed.
        /// </summary>
        public Result<bool, EpSdkError> IdsValidateRemoteAddress(string remoteAddress)
        {
            return _epSdkApi.Invoke(()
                => FirewallConfiguratorInstance.IdsValidateRemoteAddr(remoteAddress));
        }

        public Result<bool, EpSdkError> ApplyInspectAnswer(InspectAnswer answer)
        {
            return _epSdkApi.Invoke(() =>
            {
                FirewallConfiguratorInstance.ApplyInspectAnswer(ToSdkInspectAnswer(answer));
                return true;
            });
        }

        /// <summary>
        /// Runs on a separate configurator built over the trusted recorder. Unlike the engine
        /// toggles, an AccessDenied here is returned, not queued.
        /// </summary>
        public Result<bool, EpSdkError> ApplyInspectAnswerAsTrusted(InspectAnswer answer)
        {
            return _epSdkApi.InvokeAsTrusted(messageRecorder =>
            {
                var firewallConfigurator = new FirewallConfigurator((MessageRecorder)messageRecorder);
                firewallConfigurator.ApplyInspectAnswer(ToSdkInspectAnswer(answer));
                return true;
            });
        }

        /// <summary>
        /// Subscribed only while no shared instance exists. Each Connected event retries creation
        /// until one succeeds.
        /// </summary>
        private void OnConnected(object sender, EventArgs e)
        {
            _firewallConfigurator = CreateFirewallConfiguratorInstance()
                                            .Match(instance =>
                                            {
                                                // only one instance should be around,
                                                // so we detach from the event, since this instance worked
                                                _epSdkApi.Connected -= OnConnected;
                                                _epSdkApi.Connected += OnReconnected;
                                                return instance;
                                            }, error =>
                                            {
                                                _logger.Error("Failed to create FirewallConfigurator instance");
                                                return null;
                                            });

            // On failure OnConnected stays subscribed, so the next Connected event tries again;
            // queued settings wait until then.
            if (_firewallConfigurator == null)
                return;

            // Adding OnReconnected during this raise does not make it run for the current event,
            // because the raise uses the delegate list taken before it. The direct call replays
            // queued settings now.
            OnReconnected(sender, e);
        }

        private void OnReconnected(object sender, EventArgs e)
        {
            // Exchange with null takes and clears each slot in one step, so a queued action runs
            // at most once even if two connects overlap. The action may queue itself again if it
            // meets AccessDenied.
            Interlocked.Exchange(ref _postponedEngineToggle, null)?.Invoke();
            Interlocked.Exchange(ref _postponedAutoAllowTrustedApps, null)?.Invoke();
        }

        /// <summary>
        /// Builds the shared configurator and forwards its two events. Subscribers receive the SDK
        /// configurator as sender, not this wrapper.
        /// </summary>
        private Result<IFirewallConfigurator, EpSdkError> CreateFirewallConfiguratorInstance()
        {
            return _epSdkApi.Invoke<IFirewallConfigurator>(() =>
            {
                // The client must be an EppClient, or the cast throws inside Invoke.
                var firewallConfigurator = new FirewallConfigurator((EppClient)_epSdkClient);
                firewallConfigurator.ConfigurationChanged += (sender, args) => ConfigurationChanged?.Invoke(sender, args);
                firewallConfigurator.IdsChanged += (sender, args) => IdsChanged?.Invoke(sender, args);
                return firewallConfigurator;
            });
        }

        /// <summary>
        /// Every non-trusted public call reaches the SDK through this property.
        /// </summary>
        private IFirewallConfigurator FirewallConfiguratorInstance => _firewallConfigurator
                                                                   ?? throw new NotConnectedException();

        /// <summary>
        /// Enums are cast by number, so an SDK Action of value 2 becomes plugin value 2 whatever
        /// its name. A number with no plugin member passes through as an undefined value rather
        /// than failing.
        /// </summary>
        private FirewallRule ToAntivirusFirewallRule(global::Dalrotia.EndpointProtection.FirewallRule firewallRule)
        {
            return new FirewallRule
            {
                RuleId = firewallRule.RuleId,
                Version = firewallRule.Version,
                Action = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleAction)firewallRule.Action,
                Type = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleType)firewallRule.Type,
                Description = firewallRule.Description,
                Path = firewallRule.Path,
                Hash = firewallRule.Hash,
                Size = firewallRule.Size,
                LastWriteTime = firewallRule.LastWriteTime,
                Reinspect = firewallRule.Reinspect,
                ApplicationCategory = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleApplicationCategory)firewallRule.ApplicationCategory,
                Source = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleSource)firewallRule.Source,
                AccountSid = firewallRule.AccountSid,
                TrustLevel = (global::Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.FirewallTrustLevel)firewallRule.TrustLevel
            };
        }

        /// <summary>
        /// Field-for-field copy into the SDK IdsRule. ToAntivirusIdsRule is its inverse, so both
        /// must change together when fields are added.
        /// </summary>
        private IdsRule ToIdsRule(IpRule antivirusIdsRule)
        {
            return new IdsRule
            {
                RuleId = antivirusIdsRule.RuleId,
                RuleAction = (EndpointProtection.IdsRuleAction)antivirusIdsRule.RuleAction,
                RemoteAddr = antivirusIdsRule.RemoteAddr,
                ExpirationTime = antivirusIdsRule.ExpirationTime,
                LastChangeTime = antivirusIdsRule.LastChangeTime
            };
        }

        private IpRule ToAntivirusIdsRule(IdsRule idsRule)
        {
            return new IpRule
            {
                RuleId = idsRule.RuleId,
                RuleAction = (IpRuleAction)idsRule.RuleAction,
                RemoteAddr = idsRule.RemoteAddr,
                ExpirationTime = idsRule.ExpirationTime,
                LastChangeTime = idsRule.LastChangeTime
            };
        }

        /// <summary>
        /// Inverse of ToAntivirusFirewallRule over the same fourteen fields, with each enum cast by
        /// number into its SDK counterpart.
        /// </summary>
        private global::Dalrotia.EndpointProtection.FirewallRule ToSdkFirewallRule(FirewallRule antivirusFirewallRule)
        {
            return new global::Dalrotia.EndpointProtection.FirewallRule
            {
                RuleId = antivirusFirewallRule.RuleId,
                Version = antivirusFirewallRule.Version,
                Action = (EndpointProtection.RuleAction)antivirusFirewallRule.Action,
                Type = (EndpointProtection.RuleType)antivirusFirewallRule.Type,
                Description = antivirusFirewallRule.Description,
                Path = antivirusFirewallRule.Path,
                Hash = antivirusFirewallRule.Hash,
                Size = antivirusFirewallRule.Size,
                LastWriteTime = antivirusFirewallRule.LastWriteTime,
                Reinspect = antivirusFirewallRule.Reinspect,
                ApplicationCategory = (EndpointProtection.RuleApplicationCategory)antivirusFirewallRule.ApplicationCategory,
                Source = (EndpointProtection.RuleSource)antivirusFirewallRule.Source,
                AccountSid = antivirusFirewallRule.AccountSid,
                TrustLevel = (EndpointProtection.FirewallTrustLevel)antivirusFirewallRule.TrustLevel
            };
        }

        /// <summary>
        /// Only InspectId and Action are set on the SDK answer; the action is cast by number into
        /// the SDK RuleAction.
        /// </summary>
        private global::Dalrotia.EndpointProtection.InspectAnswer ToSdkInspectAnswer(InspectAnswer antivirusInspectAnswer)
        {
            return new global::Dalrotia.EndpointProtection.InspectAnswer
            {
                InspectId = antivirusInspectAnswer.InspectId,
                Action = (EndpointProtection.RuleAction)antivirusInspectAnswer.Action
            };
        }
    }
}
