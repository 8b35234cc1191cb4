/*
 * Adapts the endpoint protection SDK's runtime firewall API and configurator API to the product's
 * IEndpointProtectionFirewall contract. The constructor builds both SDK APIs from factories and
 * subscribes to their events, and the private handlers at the bottom turn SDK payloads into
 * product types before raising this class's events. Most public methods make one SDK call and
 * match its result, turning failures into a logged error plus false, an empty list, an empty
 * string, null or an error enum value; the status check throws instead. Application rules and
 * intruder protection (IP) rules are handled by parallel groups of methods. Updates to either kind
 * re-read the whole SDK rule list, pick the rule by id, change its action and write it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Common;
using Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk;
using Dalrotia.Spotlight.Service.Plugin.Firewall.Notifications;
using RuleAction = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.RuleAction;
using IpRule = Dalrotia.Spotlight.Plugin.Firewall.Common.Common.IpRule;
using SdkIpRule = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.IpRule;
using SdkRuleAction = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall.RuleAction;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall.EndpointProtectionSdk
{
    /// <summary>
    /// ExportEx from DryIocAttributes registers this class with the DryIoc container under
    /// IEndpointProtectionFirewall, so consumers resolve it through the interface.
    /// </summary>
    [ExportEx(typeof(IEndpointProtectionFirewall))]
    internal sealed class EndpointProtectionFirewall : IEndpointProtectionFirewall
    {
        /// <summary>
        /// Runtime side of the SDK: start and stop, activity and runtime info, and the source of
        /// the status, app inspection and IP alert events.
        /// </summary>
        private readonly Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.IFirewallApi _firewallApi;
        /// <summary>
        /// Configuration side of the SDK: engine enable and disable, settings, application and IP
        /// rule storage, and inspect answers; it also raises the configuration and IDS change
        /// events.
        /// </summary>
        private readonly Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.IFirewallConfiguratorApi _firewallConfiguratorApi;
        private readonly IRuleConverter _ruleConverter;
        private readonly IRuleVisibilityFilter _ruleVisibilityFilter;
        private readonly IRuleDetailsParser _ruleDetailsParser;
        private readonly IIpRuleDetailsParser _ipRuleDetailsParser;
        private readonly IFirewallNetworkManager _networkManager;
        /// <summary>
        /// Read only in OnIdsAlert, as the fallback timestamp when the alert's time text does not
        /// parse.
        /// </summary>
        private readonly IClock _clock;
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<EndpointProtectionFirewall>(Component.Firewall);

        /// <summary>
        /// Raised from OnStatusChanged with the SDK's ProtectionStatus reduced to On or Off.
        /// </summary>
        public event EventHandler<FirewallStatus> StatusChanged;
        public event EventHandler ConfigurationChanged;
        public event EventHandler IntruderProtectionConfigurationChanged;
        /// <summary>
        /// Raised from OnAppInspected for each SDK inspection alert, with the rule's trust level
        /// looked up first.
        /// </summary>
        public event EventHandler<AppRuleEventArgs> AppInspected;
        /// <summary>
        /// Raised only when auto-blocking of intruders is enabled, or when that setting cannot be
        /// read.
        /// </summary>
        public event EventHandler<IpRuleEventArgs> IntruderProtectionAlert;

        public EndpointProtectionFirewall(
            IEpSdkFirewallApiFactory firewallApiFactory,
            IEpSdkFirewallConfiguratorApiFactory firewallConfiguratorApiFactory,
            IRuleConverter ruleConverter,
            IRuleVisibilityFilter ruleVisibilityFilter,
            IRuleDetailsParser ruleDetailsParser,
            IIpRuleDetailsParser ipRuleDetailsParser,
            IFirewallNetworkManager networkManager,
            IClock clock)
        {
            _ruleConverter = ruleConverter;
            _ruleVisibilityFilter = ruleVisibilityFilter;
            _ruleDetailsParser = ruleDetailsParser;
            _ipRuleDetailsParser = ipRuleDetailsParser;
            _networkManager = networkManager;
            // Both SDK API instances are created once here and kept for the lifetime of this
            // object, so every later call and event subscription goes to these same instances.
            _firewallConfiguratorApi = firewallConfiguratorApiFactory.Create();
            _clock = clock;
            _firewallApi = firewallApiFactory.Create();
            // Subscriptions are attached only after both APIs exist. From this point SDK events
            // reach the handlers below, and some of those handlers call back into
            // _firewallConfiguratorApi.
            _firewallApi.StatusChanged += OnStatusChanged;
            _firewallApi.AppInspected += OnAppInspected;
            _firewallApi.IpAlert += OnIdsAlert;
            _firewallConfiguratorApi.ConfigurationChanged += OnConfigurationChanged;
            _firewallConfiguratorApi.IdsChanged += OnIdsChanged;
        }

        public FirewallProviderType ProviderType => FirewallProviderType.EndpointProtection;
        public bool IsSupported => true;

        /// <summary>
        /// True only when the firewall reports active and its runtime info shows the inspector
        /// enabled. For example, active with the inspector disabled gives false. Runtime info is
        /// queried only after the activity check succeeds. An error from either call goes to
        /// HandleCheckStatusError, so this getter throws instead of returning false.
        /// </summary>
        public bool IsActive => _firewallApi.IsActive().Match(isActive =>
        {
            return _firewallApi.GetRuntimeInfo().Match(runtimeInfo =>
            {
                _logger.Debug("Is active: {IsActive}, Inspector enabled : {Status}", isActive ? "active" : "not active", runtimeInfo.InspectorEnabled ? "enabled" : "disabled");
                return isActive && runtimeInfo.InspectorEnabled;
            }, HandleCheckStatusError);
        }, HandleCheckStatusError);

        public string Name => "Dalrotia Firewall";

        public bool DisableFirewall()
        {
            // If Stop itself returns an error, the engine is left untouched and the result is
            // false.
            return _firewallApi.Stop().Match(
                    isSuccessful =>
                    {
                        _logger.Debug("Stopping Firewall result : {Result}", isSuccessful);
                        // The non-short-circuiting & makes DisableEngine run even when Stop
                        // reported false. The result is true only when both steps succeed.
                        return DisableEngine() & isSuccessful;
                    },
                    error =>
                    {
                        error.Log(_logger, "Failed to stop Firewall");
                        return false;
                    }
                );
        }

        public bool EnableFirewall()
        {
            // Mirrors DisableFirewall: if Start returns an error, the engine is not enabled.
            return _firewallApi.Start().Match(
                isSuccessful =>
                {
                    _logger.Debug("Starting Firewall result : {Result}", isSuccessful);
                    // The & operator makes EnableEngine run even when Start reported false, so a
                    // partial start still attempts the engine step.
                    return EnableEngine() & isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, "Failed to start Firewall");
                    return false;
                }
            );
        }

        public bool DisableEngine()
        {
            // The SDK's boolean is passed through unchanged; only an SDK error is turned into
            // false.
            return _firewallConfiguratorApi.DisableEngineAsTrusted().Match(
                isSuccessful =>
                {
                    _logger.Debug("Disable EndpointProtection Firewall engine result : {Result}", isSuccessful);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, "Failed to disable EndpointProtection Firewall engine");
                    return false;
                }
            );
        }

        public bool EnableEngine()
        {
            return _firewallConfiguratorApi.EnableEngineAsTrusted().Match(
                isSuccessful =>
                {
                    _logger.Debug("Enable EndpointProtection Firewall engine result : {Result}", isSuccessful);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, "Failed to enable EndpointProtection Firewall engine");
                    return false;
                }
            );
        }

        /// <summary>
        /// Each setting is read independently. A failed read is logged and leaves that property at
        /// whatever FirewallSettings' constructor set, and it does not stop the other read. The
        /// settings object is returned even when both reads fail.
        /// </summary>
        public Maybe<FirewallSettings> GetSettings()
        {
            var settings = new FirewallSettings();

            _firewallConfiguratorApi.GetAutoAllowTrustedApps().Match(
                val => { settings.AutoAllowTrustedApps = val; },
                err => { err.Log(_logger, "Failed to Get AutoAllowTrustedApps setting"); }
            );

            _firewallConfiguratorApi.GetAutoBlockIntruders().Match(
                val => { settings.AutoBlockIntruders = val; },
                err => { err.Log(_logger, "Failed to Get AutoBlockIntruders setting"); }
            );
            return settings;
        }

        public bool SetAutoAllowTrustedApps(bool state)
        {
            // The SDK's boolean is returned as is; an SDK error becomes false after logging.
            var result = _firewallConfiguratorApi.SetAutoAllowTrustedApps(state);

            return result.Match(
                val => val,
                err =>
                {
                    err.Log(_logger, "Failed to set AutoAllowTrustedApp setting");
                    return false;
                });
        }

        public bool SetAutoBlockIntruders(bool state)
        {
            var result = _firewallConfiguratorApi.SetAutoBlockIntruders(state);

            var toReturn = result.Match(
                val => val,
                err =>
                {
                    err.Log(_logger, "Failed to set AutoBlockIntruders setting");
                    return false;
                });

            // Turning auto-block off only changes the setting; no rules are touched.
            if (!state)
                return toReturn;

            // When auto-block is turned on, every IP rule whose action is Allow is removed. The
            // ids pass through NonEmpty first. This runs even if the setter above failed. A failed
            // rule read is ignored because MatchSuccess handles only success, and the removal
            // result is discarded, so the return value reflects only the setter. GetIpRules also
            // hides Allow rules.
            _firewallConfiguratorApi.IdsGetRules().MatchSuccess(rules =>
            {
                var ruleIds = rules.Where(rule => rule.RuleAction == IpRuleAction.Allow).Select(rule => rule.RuleId).NonEmpty().ToList();

                // Skips the SDK removal call when no Allow rules exist.
                if (ruleIds.Any())
                    _firewallConfiguratorApi.IdsRemoveRules(ruleIds);
            });

            return toReturn;
        }

        /// <summary>
        /// Network listing and category changes go to the network manager, not to the SDK firewall
        /// APIs.
        /// </summary>
        public IReadOnlyCollection<Network> GetConnectedNetworks() => _networkManager.GetConnectedNetworks();

        public string GetConnectionName()
        {
            // An SDK error becomes string.Empty, which callers cannot tell apart from an empty
            // connection name.
            return _firewallConfiguratorApi.GetConnectionName().Match(
                val => val,
                err =>
                {
                    err.Log(_logger, "Failed to get connection name");
                    return string.Empty;
                });
        }

        public bool SetNetworkCategory(Guid networkId, NetworkCategory category) => _networkManager.SetNetworkCategory(networkId, category);

        public List<Rule> GetRules()
        {
            // An SDK error gives an empty list, the same result as having no rules.
            return _firewallConfiguratorApi.GetRules().Match(
                rules =>
                {
                    _logger.Debug("Got list of {Count} app rules", rules.Count);
                    // Each SDK rule is converted first and then filtered by visibility, so the
                    // logged count covers rules that may be hidden from the returned list.
                    return rules.Select(_ruleConverter.Convert).Where(_ruleVisibilityFilter.IsVisible).ToList();
                },
                error =>
                {
                    error.Log(_logger, "Failed to get list of application rules");
                    return new List<Rule>();
                });
        }

        /// <summary>
        /// The parser gets the requested ruleId together with the SDK's raw details. On an SDK
        /// error the lambda returns null instead of parsed details.
        /// </summary>
        public Maybe<RuleDetails> GetRuleDetails(string ruleId) => _firewallConfiguratorApi.GetRuleDetails(ruleId).Match(
            details => _ruleDetailsParser.Parse(ruleId, details),
            error =>
            {
                error.Log(_logger, $"Failed to get rule details for rule ID: {ruleId}");
                return null;
            });

        public bool AddRule(string path, RuleAction ruleAction)
        {
            // The product RuleAction is mapped to the SDK's application-rule action through the
            // converter before the rule is sent.
            var result = _firewallConfiguratorApi.AddRule(new FirewallRule { Path = path, Action = SdkRuleActionToProductRuleActionConverter.ToAppRule(ruleAction) });

            return result.Match(
                isSuccessful => isSuccessful,
                error =>
                {
                    error.Log(_logger, $"Failed to add application rule for {path}");
                    return false;
                }
            );
        }

        public bool UpdateRule(string ruleId, RuleAction ruleAction)
        {
            // A failed list read is turned into an empty list, so it ends up on the not-found path
            // below and returns false with a warning, not an error result.
            var rule = _firewallConfiguratorApi.GetRules().Match(
                    rules => rules,
                    error =>
                    {
                        error.Log(_logger, $"Failed to get application rules");
                        return new List<FirewallRule>();
                    })
                .Where(x => x.RuleId == ruleId).ToList();

            if (!rule.Any())
            {
                _logger.Warning("Could not find application rule with id {Id}", ruleId);
                return false;
            }

            // If several rules share the id, the first one is used. Only Action is changed; every
            // other field comes back as the SDK returned it.
            var firewallRule = rule.First();
            firewallRule.Action = SdkRuleActionToProductRuleActionConverter.ToAppRule(ruleAction);

            return _firewallConfiguratorApi.UpdateRule(firewallRule).Match(
                isSuccessful =>
                {
                    _logger.Debug("Action for rule for {Path} updated to {Action}", firewallRule.Path, firewallRule.Action);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to update application rule for {firewallRule.Path}");
                    return false;
                }
            );
        }

        public bool RemoveRule(string ruleId)
        {
            // The SDK's boolean is passed through; an SDK error becomes false.
            return _firewallConfiguratorApi.RemoveRule(ruleId).Match(
                isSuccessful =>
                {
                    _logger.Debug("Rule with id {Id} removed", ruleId);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to remove application rule with Id {ruleId}");
                    return false;
                }
            );
        }

        public bool ClearRules()
        {
            // Removes every application rule in a single SDK call; an SDK error becomes false.
            return _firewallConfiguratorApi.ClearRules().Match(
                isSuccessful =>
                {
                    _logger.Debug($"Cleared all application rules");
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, "Failed to clear all application rules");
                    return false;
                });
        }

        /// <summary>
        /// IP rules come from the IDS side of the configurator. An SDK error gives an empty list.
        /// </summary>
        public List<IpRule> GetIpRules() => _firewallConfiguratorApi.IdsGetRules().Match(
            rules =>
            {
                _logger.Debug("Got list of {Count} app rules", rules.Count);
                // Rules whose action is Allow are dropped before conversion, so callers only see
                // rules with other actions.
                return rules.Where(rule => rule.RuleAction != IpRuleAction.Allow).Select(_ruleConverter.Convert).ToList();
            },
            error =>
            {
                error.Log(_logger, "Failed to get list of application rules.");
                return new List<IpRule>();
            }
        );

        /// <summary>
        /// Same pattern as GetRuleDetails, using the IP details parser. On an SDK error the lambda
        /// returns null.
        /// </summary>
        public Maybe<IpRuleDetails> GetIpRuleDetails(string ruleId) => _firewallConfiguratorApi.IdsGetRuleDetails(ruleId).Match(
            details => _ipRuleDetailsParser.Parse(ruleId, details),
            error =>
            {
                error.Log(_logger, "Failed to get rule details for rule ID: " + ruleId);
                return null;
            });

        public AddIpRuleResult AddIpRule(string ipAddress, RuleAction ruleAction)
        {
            // Validation comes first. A valid address gives Success, an invalid one gives
            // ValidationFailed, and an SDK error gives Error. For example, if the SDK rejects the
            // address, ValidationFailed is returned and IdsAddRule is never called.
            var validationResult = _firewallConfiguratorApi.IdsValidateRemoteAddress(ipAddress).Match(isValid => isValid
                    ? AddIpRuleResult.Success
                    : AddIpRuleResult.ValidationFailed,
                error =>
                {
                    error.Log(_logger, $"Failed to validate ip address {ipAddress}");
                    return AddIpRuleResult.Error;
                });
            if (validationResult != AddIpRuleResult.Success)
                return validationResult;

            // Only RemoteAddr and the mapped action are set on the new rule; any other fields are
            // left for the SDK to fill.
            var result = _firewallConfiguratorApi.IdsAddRule(new SdkIpRule
            {
                RemoteAddr = ipAddress,
                RuleAction = SdkRuleActionToProductRuleActionConverter.ToIpRule(ruleAction)
            });

            return result.Match(
                isSuccessful =>
                {
                    _logger.Debug("Added intruder protection rule for {Ip} with {Action}", ipAddress, ruleAction);
                    // A false from the SDK is reported as Error, the same as an SDK exception
                    // path, never as ValidationFailed.
                    return isSuccessful ? AddIpRuleResult.Success : AddIpRuleResult.Error;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to add intruder protection rule for {ipAddress}.");
                    return AddIpRuleResult.Error;
                }
            );
        }


        public bool UpdateIpRule(string ruleId, RuleAction ruleAction)
        {
            // A failed list read becomes an empty list, so it is reported as not found and the
            // method returns false.
            var rule = _firewallConfiguratorApi.IdsGetRules().Match(
                    rules => rules,
                    error =>
                    {
                        error.Log(_logger, $"Failed to get application rules.");
                        return new List<SdkIpRule>();
                    })
                .Where(x => x.RuleId == ruleId).ToList();

            if (!rule.Any())
            {
                _logger.Warning("Could not find application rule with id {Id}.", ruleId);
                return false;
            }

            var ipRule = rule.First();
            ipRule.RuleAction = SdkRuleActionToProductRuleActionConverter.ToIpRule(ruleAction);

            // The modified rule still carries its RuleId and is written back through IdsAddRule;
            // this class has no separate IP rule update call.
            return _firewallConfiguratorApi.IdsAddRule(ipRule).Match(
                isSuccessful =>
                {
                    _logger.Debug("Action for rule for {Ip} updated to {Action}", ipRule.RemoteAddr, ipRule.RuleAction);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to update intruder protection rule for {ipRule.RemoteAddr}.");
                    return false;
                }
            );
        }

        public bool RemoveIpRule(string ruleId)
        {
            // The IDS API removes by a list of ids, so the single id is wrapped in a one-element
            // list.
            return _firewallConfiguratorApi.IdsRemoveRules(new List<string> { ruleId }).Match(
                isSuccessful =>
                {
                    _logger.Debug("Rule with id {Id} removed", ruleId);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to remove intruder protection rule with Id {ruleId}.");
                    return false;
                }
            );
        }

        public bool ClearIpRules()
        {
            // Removes every intruder protection rule in a single SDK call; an SDK error becomes
            // false.
            return _firewallConfiguratorApi.IdsClearRules().Match(
                isSuccessful =>
                {
                    _logger.Debug($"Cleared all intruder protection rules");
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, "Failed to clear all intruder protection rules");
                    return false;
                });
        }

        /// <summary>
        /// BlockOnce takes its own path. Every other action is mapped by the converter and sent
        /// through ApplyPermanentAction.
        /// </summary>
        public bool ApplyInspectAnswer(int inspectId, RuleAction ruleAction)
        {
            if (ruleAction == RuleAction.BlockOnce)
                return ApplyBlockOnceAction(inspectId);

            return ApplyPermanentAction(inspectId, ruleAction);
        }

        private bool ApplyPermanentAction(int inspectId, RuleAction firewallRuleAction)
        {
            // The converter maps the product action to the SDK's application-rule action. The same
            // mapping is repeated for the log messages below.
            return _firewallConfiguratorApi.ApplyInspectAnswer(new InspectAnswer { InspectId = inspectId, Action = SdkRuleActionToProductRuleActionConverter.ToAppRule(firewallRuleAction) }).Match(
                isSuccessful =>
                {
                    _logger.Debug("Applied action {Action} for inspect id {Id}", SdkRuleActionToProductRuleActionConverter.ToAppRule(firewallRuleAction), inspectId);
                    // ConfigurationChanged is raised with this instance as sender whenever the SDK
                    // call succeeds, even if it returns false. The BlockOnce path does not raise
                    // it.
                    ConfigurationChanged?.Invoke(this, EventArgs.Empty);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to apply action {SdkRuleActionToProductRuleActionConverter.ToAppRule(firewallRuleAction)} for inspect id {inspectId}.");
                    return false;
                }
            );
        }

        private bool ApplyBlockOnceAction(int inspectId)
        {
            // BlockOnce is sent through the AsTrusted variant with SdkRuleAction.BlockOnce set
            // directly, without going through the converter.
            return _firewallConfiguratorApi.ApplyInspectAnswerAsTrusted(new InspectAnswer
            {
                InspectId = inspectId,
                Action = SdkRuleAction.BlockOnce
            }).Match(
                isSuccessful =>
                {
                    _logger.Debug("Applied action BlockOnce for inspect id {Id}", inspectId);
                    return isSuccessful;
                },
                error =>
                {
                    error.Log(_logger, $"Failed to apply action BlockOnce for inspect id {inspectId}");
                    return false;
                }
            );
        }

        private void OnStatusChanged(object sender, ProtectionStatus args)
        {
            _logger.Debug("Status changed to {Status}", args);
            // The original sender is forwarded. Every status other than ProtectionStatus.On is
            // reported as FirewallStatus.Off.
            StatusChanged?.Invoke(sender, args == ProtectionStatus.On ? FirewallStatus.On : FirewallStatus.Off);
        }

        private void OnAppInspected(object sender, FirewallAlert args)
        {
            // An inspection of type Action is flagged as an update of an existing rule; any other
            // inspect type is treated as new.
            var isUpdate = args.InspectType == FirewallInspectType.Action;

            // On every alert the full rule list is read again to find the rule matching the
            // alert's RuleId. The trust level is Unknown when the list cannot be read or no rule
            // matches.
            var trustLevel = _firewallConfiguratorApi.GetRules().Match(
                rules =>
                {
                    return rules
                        .FirstOrNone(rule => rule.RuleId == args.RuleId)
                        .Match(
                            rule => FirewallTrustLevelToProductTrustLevelConverter.Convert(rule.TrustLevel),
                            () => TrustLevel.Unknown);
                },
                _ => TrustLevel.Unknown);

            _logger.Debug("App inspected : {Path}, InspectId : {Id}, Updated : {Updated}, TrustLevel : {Level}", args.Path, args.InspectId, isUpdate, trustLevel);


            // The event carries the alert's inspect id, name and path. That inspect id is what
            // callers later pass to ApplyInspectAnswer.
            AppInspected?.Invoke(sender, new AppRuleEventArgs
            {
                AppRuleInfo = new AppInfo(
                    args.InspectId,
                    args.Name,
                    args.Path,
                    isUpdate,
                    trustLevel
                )
            });
        }

        private void OnIdsAlert(object sender, IpAlert args)
        {
            _logger.Debug("Intruder Detection System alert. RuleId: {RuleId}, Time: {Time}", args.RuleId, args.Time);

            // The setting is read again for each alert, so a change made through
            // SetAutoBlockIntruders takes effect on the next alert.
            var blockIpAlert = _firewallConfiguratorApi.GetAutoBlockIntruders().Match(
                enabled => enabled,
                err =>
                {
                    err.Log(_logger, "Failed to Get AutoBlockIntruders setting");
                    // resume execution,in case of failure IDS protection must block the IP.
                    return true;
                });

            // With auto-block disabled, the alert is logged and dropped, and no event is raised.
            if (!blockIpAlert)
            {
                _logger.Debug("Skipping intruder protection alert: auto blocking is disabled");
                return;
            }

            // DateTime.TryParse parses the alert's time text with the current culture. When
            // parsing fails, the clock's current time is used instead.
            var time = DateTime.TryParse(args.Time, out var parsedTime) ? parsedTime : _clock.Now;

            // The alert is always surfaced as a BlockOnce IP rule, whatever action the SDK
            // attached to it.
            var ipRule = new IpRule(args.RuleId, args.RemoteAddr, time, RuleAction.BlockOnce);
            // The alert's raw details are parsed with the same parser used by GetIpRuleDetails.
            var ipRuleDetails = _ipRuleDetailsParser.Parse(args.RuleId, args.Details);

            IntruderProtectionAlert?.Invoke(sender, new IpRuleEventArgs(ipRule, ipRuleDetails));
        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            _logger.Debug("Configuration changed");
            // Forwards the SDK sender with EventArgs.Empty. ApplyPermanentAction raises this same
            // event with this instance as sender.
            ConfigurationChanged?.Invoke(sender, EventArgs.Empty);
        }

        private void OnIdsChanged(object sender, EventArgs e)
        {
            _logger.Debug("IntruderProtection configuration changed");
            // Forwards IDS rule changes with the SDK sender, so listeners can re-read GetIpRules.
            IntruderProtectionConfigurationChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Declared as returning bool only so it fits as the error branch of Match in IsActive. It
        /// always throws after logging, wrapping the SDK error in EndpointProtectionApiException.
        /// </summary>
        private bool HandleCheckStatusError(EpSdkError error)
        {
            error.Log(_logger, "Failed to check Firewall status");
            throw new EndpointProtectionApiException("EndpointProtection API returned an error", error);
        }
    }
}
