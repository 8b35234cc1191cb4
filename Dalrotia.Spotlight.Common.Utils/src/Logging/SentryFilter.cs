using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Serilog.Events;

namespace Dalrotia.Spotlight.Common.Utils.Logging
{
    /// <summary>
    /// While the LimitSentryEvents feature is on (its default), each message template is reported
    /// once per process; with it off every event goes out.
    /// </summary>
    internal class SentryFilter
    {
        private static readonly Lazy<SentryFilter> LazyValue = new Lazy<SentryFilter>(() => new SentryFilter(IsLimitEnabled()));

        public static SentryFilter Value => LazyValue.Value;

        private readonly bool _limitEvents;
        private readonly HashSet<string> _sentTemplates = new HashSet<string>();

        public SentryFilter(bool limitEvents)
        {
            _limitEvents = limitEvents;
        }

        public bool ShouldSendEvent(LogEvent logEvent)
        {
            if (!_limitEvents)
            {
                return true;
            }

            lock (_sentTemplates)
            {
                return _sentTemplates.Add(logEvent.MessageTemplate.Text);
            }
        }

        private static bool IsLimitEnabled()
        {
            var value = Microsoft.Win32.Registry.GetValue(Path.Combine(ProductDefinitions.RegKey, SettingsSections.Features.ToString()), "LimitSentryEvents", null) as string;
            return !bool.TryParse(value, out var enabled) || enabled;
        }
    }
}
