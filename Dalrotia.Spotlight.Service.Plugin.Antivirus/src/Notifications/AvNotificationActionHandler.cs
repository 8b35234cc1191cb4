/*
 * Carries out user clicks on antivirus notifications. CanHandle accepts a command only when it is
 * in the allow table and its required parameters are present. Handle sends each of the same
 * command names to its own private method. Domain commands write a WebProtection setting through
 * the settings service and raise the matching domain event only when that call reports success,
 * with the event args built from a plain string by the implicit conversion on DomainEventArgs. The
 * cancel-restart command raises RebootPostponed with an interval kept in a field across calls, and
 * the rescue-medium command opens a help page in the active user session's default browser.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Response = Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationActionHandler)), ExportEx(typeof(IAvNotificationActionHandler))]
    internal sealed class AvNotificationActionHandler : IAvNotificationActionHandler, INotificationActionHandler
    {
        private readonly IImpersonate _impersonate;
        private readonly IDefaultBrowserLauncher _defaultBrowserLauncher;
        private readonly ISettingsServiceHost _settingsService;

        /// <summary>
        /// Maps each accepted command to a check on its parameters, and CanHandle answers from this
        /// table alone. A command added to Handle's switch but not here is rejected by CanHandle,
        /// so the two must be kept in step.
        /// </summary>
        private readonly Dictionary<string, Predicate<NotificationAction>> _allowedActions = new Dictionary<string, Predicate<NotificationAction>>
        {
            {"cancel_restart", x => true},
            {"open_rescue_medium_instructions", x => x.GetParameter("Language").HasValue()},
            {"unblock_domain", x => x.GetParameter("Domain").HasValue()},
            {"allow_domain", x => x.GetParameter("Domain").HasValue()},
            {"unblock_unsafe_connection", x => x.GetParameter("Domain").HasValue() && x.GetParameter("Thumbprint").HasValue()},
            {"allow_malicious_download", x => x.GetParameter("Domain").HasValue()}
        };

        private readonly ILogger _logger = LoggerFactory.GetLogger<AvNotificationActionHandler>(Component.Antivirus);
        /// <summary>
        /// Interval sent with RebootPostponed. It starts at five minutes and is overwritten by each
        /// parseable DelayInSeconds, so a later cancel without that parameter reuses the last value
        /// that was given.
        /// </summary>
        private TimeSpan _cancelRestartRetriggerInterval = TimeSpan.FromMinutes(5);

        public event EventHandler<RebootPostponedEventArgs> RebootPostponed;
        public event EventHandler<DomainEventArgs> DomainUnblocked;
        public event EventHandler<DomainEventArgs> DomainAllowed;
        public event EventHandler<DomainEventArgs> AllowedAccessToUnsafeConnection;
        public event EventHandler<DomainEventArgs> MaliciousDownloadAllowed;

        public AvNotificationActionHandler(
            IImpersonate impersonate,
            IDefaultBrowserLauncher defaultBrowserLauncher,
            ISettingsServiceHost settingsService)
        {
            _impersonate = impersonate;
            _defaultBrowserLauncher = defaultBrowserLauncher;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Expects a command CanHandle has accepted. Any other command throws ArgumentException,
        /// and a missing required parameter throws from the called method.
        /// </summary>
        public void Handle(Trigger trigger, NotificationAction action)
        {
            switch (action.Command)
            {
                case "cancel_restart":
                    CancelRestart(trigger, action);
                    break;
                case "open_rescue_medium_instructions":
                    OpenRescueMediumInstructionUri(action);
                    break;
                case "unblock_domain":
                    UnblockDomain(action);
                    break;
                case "allow_domain":
                    AllowDomain(action);
                    break;
                case "unblock_unsafe_connection":
                    AllowAccessToUnsafeConnection(action);
                    break;
                case "allow_malicious_download" :
                    AllowMaliciousDownload(action);
                    break;
                default:
                    throw new ArgumentException($"Unexpected command name and (or) parameters. {action}", nameof(action));
            }
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // An unknown command fails the lookup, so the predicate runs only for listed commands;
            // for example, allow_domain without a Domain parameter returns false.
            return _allowedActions.TryGetValue(action.Command, out var predicate) && predicate(action);
        }

        private void OpenRescueMediumInstructionUri(NotificationAction action)
        {
            var language = action.GetParameter("Language").ValueOrThrow(() => new ArgumentException("No language parameter found"));
            var uri = GetRescueMediumInstructionUri(language);
            // Without an active session nothing is opened and no error is raised.
            _impersonate.GetActiveSessionId().MatchSome(
                activeSessionId =>
                {
                    _defaultBrowserLauncher.Open(uri, activeSessionId);
                });
        }

        private void CancelRestart(Trigger trigger, NotificationAction action)
        {
            // Example: a DelayInSeconds of "600" sets a ten-minute interval, while a value such as
            // "soon" fails TryParse and leaves the previous interval in place.
            action.GetParameter("DelayInSeconds").MatchSome(s =>
            {
                if (int.TryParse(s, out var delayInSeconds))
                    _cancelRestartRetriggerInterval = TimeSpan.FromSeconds(delayInSeconds);
            });

            RebootPostponed?.Invoke(this, new RebootPostponedEventArgs
            {
                Trigger = trigger,
                Interval = _cancelRestartRetriggerInterval,
            });
        }

        private Uri GetRescueMediumInstructionUri(string language)
        {
            // The comparison is ordinal and case-sensitive: only "de" selects the German page, and
            // "DE", "fr" or any other value gets the English one.
            return new Uri(language == "de"
                ? "https://www.product.example/de/rescue_kb"
                : "https://www.product.example/en/rescue_kb");
        }

        private void UnblockDomain(NotificationAction action)
        {
            var domain = action.GetParameter("Domain").ValueOrThrow(() => new ArgumentException("No unblock domain parameter found"));

            _logger.Information("Unblocking domain {Domain}.", domain);

            // RemoveDeniedDomain receives the raw parameter value. The event fires only when the
            // settings call returns SUCCESS, so a failed write leaves just the log line above.
            if (_settingsService.SetSetting(new SetSettingArgs<string> {Name = "RemoveDeniedDomain", Value = domain,
                SettingsProviderKey = "WebProtection"}).Response == Response.EResponse.SUCCESS)
            {
                DomainUnblocked?.Invoke(this, domain);
            }
        }

        private void AllowDomain(NotificationAction action)
        {
            // Unlike the other domain commands, this value goes through
            // NetProtectionHelper.GetDomain before it is logged and stored.
            var domain = action.GetParameter("Domain")
                .Match(_ => NetProtectionHelper.GetDomain(_),
                    () => throw new ArgumentException("No allow domain parameter found"));

            _logger.Information("Allowing domain {Domain}.", domain);

            if (_settingsService.SetSetting(new SetSettingArgs<string> {Name = "AddAllowedDomain", Value = domain,
                SettingsProviderKey = "WebProtection"}).Response == Response.EResponse.SUCCESS)
            {
                DomainAllowed?.Invoke(this, domain);
            }
        }

        private void AllowAccessToUnsafeConnection(NotificationAction action)
        {
            var unsafeDomain = action.GetParameter("Domain");
            var unsafeThumbprint = action.GetParameter("Thumbprint");
            // Both parameters are required. The thumbprint is checked and logged, while the stored
            // setting and the event carry only the trimmed domain.
            var domain = unsafeDomain.ValueOrThrow(() => new ArgumentException("No unsafe domain parameter found"));
            var thumbprint = unsafeThumbprint.ValueOrThrow(() => new ArgumentException("No thumbprint parameter found"));
            // TrimEnd removes every trailing slash, so a value ending in "//" loses both slashes
            // before it is stored.
            var dom = domain.TrimEnd('/');

            _logger.Information("Allowing access to domain {Domain} with unsafe connection. Thumbprint {Thumbprint}", dom, thumbprint);

            // Uses the same AddAllowedDomain setting as allow_domain but raises its own event,
            // which subscribers can tell apart from DomainAllowed.
            if (_settingsService.SetSetting(new SetSettingArgs<string> {Name = "AddAllowedDomain", Value = dom, SettingsProviderKey = "WebProtection"}).Response ==
                Response.EResponse.SUCCESS)
            {
                AllowedAccessToUnsafeConnection?.Invoke(this, dom);
            }
        }

        private void AllowMaliciousDownload(NotificationAction action)
        {
            var unsafeDomain = action.GetParameter("Domain");
            // The domain is stripped of trailing slashes, as in the unsafe-connection case, and
            // stored as an allowed domain; only a successful write raises
            // MaliciousDownloadAllowed.
            var domain = unsafeDomain.ValueOrThrow(() => new ArgumentException("No allow malicious domain parameter found")).TrimEnd('/');

            _logger.Information("Requested to allow malicious download from domain {Domain}, domain", domain);

            if (_settingsService.SetSetting(new SetSettingArgs<string> {Name = "AddAllowedDomain", Value = domain, SettingsProviderKey = "WebProtection"}).Response ==
                Response.EResponse.SUCCESS)
            {
                MaliciousDownloadAllowed?.Invoke(this, domain);
            }
        }
    }
}
