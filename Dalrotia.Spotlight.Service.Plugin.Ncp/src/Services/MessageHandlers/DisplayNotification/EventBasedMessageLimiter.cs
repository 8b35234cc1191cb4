/*
 * Limits how often event-based NCP notifications are shown per category, keeping each category's
 * last display time in the registry. As a filter, ShouldBeSkipped reads that time, adds the
 * category's limit from the feature, and skips the message while the sum is still in the future;
 * each suppression is reported to telemetry. As a post-processor, ProcessHandledMessage records
 * the current UTC time for the category after a message is handled. Messages that are not event
 * based bypass both steps; a missing or unreadable timestamp or a zero limit lets the message
 * through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Microsoft.Win32;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    [ExportEx(typeof(IFilter), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IPostProcessor), IfAlreadyExported.AppendNotKeyed)]
    internal class EventBasedMessageLimiter : IFilter, IPostProcessor
    {
        private const string LastNotificationKeyName = @"LastNotification";
        private const string NcpKeyName = @"NCP";

        /// <summary>
        /// The settings key sits two levels below the product key, under NCP and then
        /// LastNotification; each category is one string value under it.
        /// </summary>
        private static string BaseKey => System.IO.Path.Combine(ProductDefinitions.RegKey,
                                                                NcpKeyName);

        private static string SettingsKey => System.IO.Path.Combine(BaseKey, LastNotificationKeyName);

        private readonly IRegistry _registry;
        private readonly IClock _clock;
        private readonly INcpTelemetryForwarder _ncpTelemetry;
        private readonly IFeature _ebmFeature;
        private readonly ILogger _logger = LoggerFactory.GetLogger<EventBasedMessageLimiter>(Component.NCP);

        public EventBasedMessageLimiter(IRegistry registry,
                                        IClock clock,
                                        INcpTelemetryForwarder ncpTelemetry,
                                        IFeature ebmFeature)
        {
            _registry = registry;
            _clock = clock;
            _ncpTelemetry = ncpTelemetry;
            _ebmFeature = ebmFeature;
        }

        public bool ShouldBeSkipped(DisplayNotificationMessage message, DisplayContext displayContext)
        {
            if (!message.IsEventBasedMessage)
            {
                _logger.Debug("NcpDisplayAlert: Message {@DisplayNotificationMessage} is not event based", message);
                return false;
            }

            string category = GetCategory(message);
            // The value name is the category, so all messages sharing a category share one limit
            // window.
            string lastTimestamp = _registry.GetStringValue(SettingsKey, category);

            if (string.IsNullOrWhiteSpace(lastTimestamp))
            {
                _logger.Information("NcpDisplayAlert: No stored last notification timestamp for {Category}", category);
                return false;
            }

            // Timestamps are written from UtcNow with the "O" format, and RoundtripKind keeps
            // their UTC kind when read back, so the comparison with UtcNow below needs no
            // conversion.
            if (!DateTime.TryParse(lastTimestamp, null, DateTimeStyles.RoundtripKind, out DateTime lastUtc))
            {
                _logger.Error("NcpDisplayAlert: Failed to parse {Timestamp} for category {Category}", lastTimestamp, category);
                return false;
            }

            TimeSpan limit = _ebmFeature.GetCategoryLimit(category);

            // A zero limit from the feature means the category is unlimited.
            if (limit == TimeSpan.Zero)
            {
                _logger.Information("NcpDisplayAlert: Category {Category} has no limit", category);
                return false;
            }

            DateTime nextUtc = lastUtc.Add(limit);
            DateTime nowUtc = _clock.UtcNow;

            // Example: a last display at 10:00 with a one-hour limit gives a next time of 11:00.
            // At 10:30 the message is suppressed; at 11:00 or later it is shown.
            if (nextUtc <= nowUtc)
            {
                return false;
            }

            // Here elapsed is below the limit; it and the timestamps are used only for telemetry
            // and the log.
            TimeSpan elapsed = nowUtc - lastUtc;
            var properties = new List<(string key, string value)>
                             {
                                 ("LastNotificationTimestamp", lastUtc.ToString("O")),
                                 ("NowTimestamp", nowUtc.ToString("O")),
                                 ("NextTimestamp", nextUtc.ToString("O")),
                                 ("ElapsedSinceLastNotification", elapsed.ToString("c")),
                                 ("ElapsedInSeconds", elapsed.TotalSeconds.ToString()),
                                 ("Limit", limit.ToString("c"))
                             };

            _ncpTelemetry.Suppress(message.MtsMessageID, displayContext, properties);

            _logger.Error("NcpDisplayAlert: Suppressing notification display.  LastTS = {Last}, NowTS = {Now}, NextTS = {Next}, Elapsed = {Elapsed}, Limit = {Limit}", 
                          lastUtc.ToString("O"),
                          nowUtc.ToString("O"),
                          nextUtc.ToString("O"),
                          elapsed.ToString("c"),
                          limit.ToString("c"));
            return true;
        }

        public void ProcessHandledMessage(DisplayNotificationMessage message)
        {
            try
            {
                if (!message.IsEventBasedMessage)
                {
                    _logger.Debug("Notification {@DisplayNotificationMessage} is not event based", message);
                    return;
                }

                string category = GetCategory(message);

                // The key is created first because it may not exist before the first event-based
                // message is handled.
                CreateSettingsKey();

                // Stored in the round-trip "O" format, which ShouldBeSkipped parses with
                // RoundtripKind.
                var timestamp = _clock.UtcNow.ToString("O");
                _registry.SetValue(SettingsKey, category, timestamp, RegistryValueKind.String);
                _logger.Information("Set Last display time of {Category} to {Timestamp}", category, timestamp);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed write keeps the previous timestamp
                // and never fails message handling.
                _logger.Error(e, "Failed to save last notification display time {@DisplayNotificationMessage}", message);
            }
        }

        internal string GetCategory(DisplayNotificationMessage message)
        {
            if (string.IsNullOrWhiteSpace(message.MessageCategory))
            {
                _logger.Warning("Notification {@DisplayNotificationMessage} is missing message category", message);
                // All messages without a category share the "Unknown" slot and its limit.
                return "Unknown";
            }

            return message.MessageCategory;
        }

        internal void CreateSettingsKey()
        {
            // The key is created only when absent, so repeated calls leave an existing key in
            // place.
            if (!_registry.ContainsKey(null, SettingsKey))
            {
                _logger.Debug("Creating key {Key}", SettingsKey);
                _registry.CreateKey(null, SettingsKey);
            }
        }
    }
}
