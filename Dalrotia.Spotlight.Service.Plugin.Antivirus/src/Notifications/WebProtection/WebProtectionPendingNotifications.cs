/*
 * Filters and holds web protection notification triggers, each tied to the domain in its "Domain"
 * parameter. TryAdd refuses a trigger in four cases: the web guard is not running, the domain is
 * allowed, a denied-domain trigger's domain is no longer denied, or the throttle reports it fired
 * recently. Each refusal is sent to telemetry with a reason. Accepted triggers stay pending until
 * Remove is called, or until a module status change or a configuration change re-applies the guard
 * and domain checks and discards them through the Discarded event. The allowed and denied domain
 * lists are cached, and Refresh is called on every configuration change.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications.WebProtection
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Notifications;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Core.Telemetry;
    using DryIocAttributes;
    using Spotlight.Plugin.Antivirus.Interface.Arguments;
    using Spotlight.Plugin.Antivirus.Interface.Common;
    using Serilog;

    [ExportEx(typeof(IWebProtectionPendingNotifications))]
    internal class WebProtectionPendingNotifications : IWebProtectionPendingNotifications
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<WebProtectionPendingNotifications>(Component.Plugins);
        private readonly IProtectionModulesStatus _status;
        private readonly INetProtectionConfiguratorApi _netProtectionConfiguratorApi;
        private readonly INotificationThrottle _throttle;
        private readonly IEventTracker _eventTracker;

        /// <summary>
        /// If fetching either list fails, the cache holds an empty list.
        /// </summary>
        private readonly LazyCache<List<string>> _blacklistedDomains;
        private readonly LazyCache<List<string>> _whitelistedDomains;
        /// <summary>
        /// Pending triggers, keyed by the trigger itself, with its domain as the value.
        /// </summary>
        private readonly ConcurrentDictionary<Trigger, string> _pendingNotifications;

        public WebProtectionPendingNotifications(
            IProtectionModulesStatus protectionModulesStatus,
            INetProtectionConfiguratorApi netProtectionConfiguratorApi,
            INotificationThrottle throttle,
            IEventTracker eventTracker)
        {
            _netProtectionConfiguratorApi = netProtectionConfiguratorApi;
            _netProtectionConfiguratorApi.ConfigurationChanged += OnConfigurationChanged;
            _throttle = throttle;
            _eventTracker = eventTracker;

            _status = protectionModulesStatus;
            _status.StatusChanged += OnProtectionModulesStatusChanged;

            _whitelistedDomains = new LazyCache<List<string>>(GetWhitelistedDomains);
            _blacklistedDomains = new LazyCache<List<string>>(GetBlacklistedDomains);

            _pendingNotifications = new ConcurrentDictionary<Trigger, string>();
        }

        /// <summary>
        /// Raised only for pending triggers discarded after a status or configuration change. It is
        /// not raised for refusals in TryAdd or for Remove.
        /// </summary>
        public event Action<Trigger> Discarded;

        /// <summary>
        /// The checks run in a fixed order, and the first match decides the reason reported. For
        /// example, an allowed domain while the guard is off is reported as WebGuardDisabled.
        /// </summary>
        public bool TryAdd(Trigger trigger)
        {
            var triggerName = trigger.Name;
            var domain = GetDomain(trigger);
            if (!IsWebGuardEnabled())
            {
                _logger.Verbose("Skipped {Trigger}. {Domain}. Guard disabled", triggerName, domain);
                TrackNotificationWasSkipped(trigger, SkipReason.WebGuardDisabled);

                return false;
            }

            if (IsWhitelisted(domain))
            {
                _logger.Verbose("Skipped {Trigger}. {Domain}. Domain was just whitelisted", triggerName, domain);
                TrackNotificationWasSkipped(trigger, SkipReason.DomainWasWhitelisted);
                return false;
            }

            if (WasRemovedFromBlacklisted(domain, trigger))
            {
                _logger.Verbose("Skipped {Trigger}. {Domain}. Domain was just removed from blacklist", triggerName, domain);
                TrackNotificationWasSkipped(trigger, SkipReason.DeniedDomainRemovedFromBlacklisted);
                return false;
            }

            if (_throttle.ShouldBeThrottled(triggerName, domain))
            {
                _logger.Verbose("Skipped {Trigger}. {Domain}. Was triggered recently", triggerName, domain);
                TrackNotificationWasSkipped(trigger, SkipReason.DuplicateNotification);
                return false;
            }

            _logger.Information("Triggering {TriggerName}, Domain: {Domain}", triggerName, domain);
            // Returns false, without telemetry, when the same trigger is already pending.
            return _pendingNotifications.TryAdd(trigger, domain);
        }

        public void Remove(Trigger trigger)
        {
            _pendingNotifications.TryRemove(trigger, out _);
        }

        /// <summary>
        /// Nothing happens while the web guard is running. Otherwise every pending trigger is
        /// discarded with WebGuardDisabled. Because of the TryRemove check, a trigger removed at
        /// the same moment through Remove is not reported as discarded.
        /// </summary>
        private void OnProtectionModulesStatusChanged(object sender, EventArgs e)
        {
            if (IsWebGuardEnabled())
            {
                return;
            }

            foreach (var trigger in _pendingNotifications.Keys)
            {
                if (_pendingNotifications.TryRemove(trigger, out _))
                {
                    Discarded?.Invoke(trigger);
                    TrackNotificationWasSkipped(trigger, SkipReason.WebGuardDisabled);
                }
            }

        }

        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            // Refreshed before the loop, so the checks below use the new lists.
            _whitelistedDomains.Refresh();
            _blacklistedDomains.Refresh();

            foreach (var trigger in _pendingNotifications.Keys)
            {
                var domain = GetDomain(trigger);
                // When this branch removes the trigger, the TryRemove in the denied-list check
                // below fails, so one trigger is never discarded twice.
                if (IsWhitelisted(domain) && _pendingNotifications.TryRemove(trigger, out _))
                {
                    Discarded?.Invoke(trigger);
                    TrackNotificationWasSkipped(trigger, SkipReason.DomainWasWhitelisted);
                }

                if (WasRemovedFromBlacklisted(domain, trigger) && _pendingNotifications.TryRemove(trigger, out _))
                {
                    Discarded?.Invoke(trigger);
                    TrackNotificationWasSkipped(trigger, SkipReason.DeniedDomainRemovedFromBlacklisted);
                }
            }
        }

        /// <summary>
        /// On error the failure is logged and an empty list is returned, so no domain counts as
        /// allowed.
        /// </summary>
        private List<string> GetWhitelistedDomains()
        {
            var result = _netProtectionConfiguratorApi.GetAllowedDomains();
            return result.Match(
                domains => domains,
                error =>
                {
                    error.Log(_logger, "Failed to get the list of allowed domains.");
                    return new List<string>();
                });
        }

        /// <summary>
        /// On error an empty list is returned, so every "denied_domain_blocked" trigger then counts
        /// as removed from the denied list.
        /// </summary>
        private List<string> GetBlacklistedDomains()
        {
            var result = _netProtectionConfiguratorApi.GetDeniedDomains();
            return result.Match(
                domains => domains,
                error =>
                {
                    error.Log(_logger, "Failed to get the list of denied domains.");
                    return new List<string>();
                });
        }

        private string GetDomain(Trigger trigger)
        {
            return trigger.Parameters["Domain"];
        }

        private bool IsWebGuardEnabled()
        {
            // First throws if the status list has no WebGuard module.
            var webGuard = _status.GetStatus().First(module => module.Module == AntivirusModule.WebGuard);
            return webGuard.Status == AntivirusModuleStatus.Running;
        }

        private bool IsWhitelisted(string domain)
        {
            return _whitelistedDomains
                .Get()
                .Any(x => IsMatchingDomain(x, domain));
        }

        /// <summary>
        /// Applies only to "denied_domain_blocked" triggers. It is true when no denied entry
        /// matches the domain any more.
        /// </summary>
        private bool WasRemovedFromBlacklisted(string domain, Trigger trigger)
        {
            if (trigger.Name != "denied_domain_blocked")
            {
                return false;
            }

            return !_blacklistedDomains
                .Get()
                .Any(x => IsMatchingDomain(x, domain));
        }

        /// <summary>
        /// Entries starting with '*' match by suffix. Every other entry must equal the domain,
        /// ignoring case.
        /// </summary>
        private bool IsMatchingDomain(string match, string domain)
        {
            //in case the normal domain is added, make sure it only matches the full domain and not subdomains
            return match.StartsWith("*") ? IsMatchingSubdomain(match, domain) : match.Equals(domain, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsMatchingSubdomain(string wildcardMatch, string domain)
        {
            var matchWithoutWildcard = wildcardMatch.TrimStart('*');
            if (domain.Length < matchWithoutWildcard.Length)
            {
                return false;
            }

            return domain.IndexOf(matchWithoutWildcard, domain.Length - matchWithoutWildcard.Length, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// Every refusal or discard is reported here as a skipped in-product message with its
        /// reason.
        /// </summary>
        private void TrackNotificationWasSkipped(Trigger trigger, SkipReason skipReason)
        {
            _eventTracker.InProductMessageSkipped(new InProductMessage(trigger), skipReason);
        }
    }
}
