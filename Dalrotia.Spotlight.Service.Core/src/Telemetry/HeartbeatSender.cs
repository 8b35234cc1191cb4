/*
 * Runs as a scheduled executor that sends a heartbeat event and VPN usage events. The heartbeat
 * collects properties from all registered heartbeat property providers into one dictionary and
 * passes it to the event tracker. It then checks two timestamps in the WiFi protection settings
 * and reports VPN feature usage or opening to the funnel tracker when the timestamp is no older
 * than one day.
 */
using System;
using DryIocAttributes;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Definitions = Dalrotia.Spotlight.Common.Interface.Scheduler.Definitions;
using TaskExecutor = Dalrotia.Spotlight.Common.Interface.Scheduler.TaskExecutor;
using SettingsSections = Dalrotia.Spotlight.Common.Utils.Settings.SettingsSections;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(ISchedulerExecutor))]
    internal sealed class HeartbeatSender : ISchedulerExecutor
    {
        private readonly IEventTracker _eventTracker;
        private readonly IPropertiesContributor<IHeartbeatPropertiesProvider> _propertiesContributor;
        private readonly IAarrrEventTracker _aarrrFunnel;
        private readonly IGlobalSettings _settings;

        public HeartbeatSender(IEventTracker eventTracker, IPropertiesContributor<IHeartbeatPropertiesProvider> propertiesContributor, IAarrrEventTracker aarrrFunnel, IGlobalSettings settings)
        {
            _eventTracker = eventTracker;
            _propertiesContributor = propertiesContributor;
            _aarrrFunnel = aarrrFunnel;
            _settings = settings;
        }

        /// <summary>
        /// Ties this executor to the scheduler's heartbeat task ID.
        /// </summary>
        public Guid ExecutorId => Definitions.Executors[TaskExecutor.Heartbeat];

        /// <summary>
        /// Accepts only scheduled runs with no arguments. Manual runs, or runs with arguments, are
        /// refused.
        /// </summary>
        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            return mode == ExecuteMode.Scheduled && string.IsNullOrEmpty(arguments);
        }

        /// <summary>
        /// Mode and arguments are not used here. The heartbeat is sent before the VPN data, and the
        /// method reports success without checking either step.
        /// </summary>
        public bool Execute(ExecuteMode mode, string arguments)
        {
            Heartbeat();
            SendVpnFeatureUsageData();

            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments) => true;

        /// <summary>
        /// The contributor fills the dictionary from every registered heartbeat provider. The event
        /// tracker then sends the combined set as one event.
        /// </summary>
        private void Heartbeat()
        {
            var heartbeatProperties = new Dictionary<string, object>();
            _propertiesContributor.Contribute(heartbeatProperties);
            _eventTracker.Heartbeat(heartbeatProperties);
        }

        private void SendVpnFeatureUsageData()
        {
            if (DateWasSetInLastDay(SettingsSections.WiFiProtection, "LastConnect"))
            {
                _aarrrFunnel.FeatureUsed("Vpn Connect");
            }

            if (DateWasSetInLastDay(SettingsSections.WiFiProtection, "LastTileOpen"))
            {
                _aarrrFunnel.FeatureOpen("Vpn");
            }
        }

        /// <summary>
        /// With DateTime.MinValue as the default, a missing setting yields an elapsed time far
        /// above one day, so no event is sent.
        /// </summary>
        private bool DateWasSetInLastDay(SettingsSections settingsSection, string key)
            => SettingsDateInLastPeriod(settingsSection, key, DateTime.MinValue, TimeSpan.FromDays(1));

        /// <summary>
        /// Compares against UtcNow. For example, a value stored 20 hours ago gives 20h &lt;= 24h,
        /// which is true. A value 30 hours old gives false. A value in the future gives a negative
        /// span, which also counts as true.
        /// </summary>
        private bool SettingsDateInLastPeriod(SettingsSections settingsSection, string key, DateTime defaultValue, TimeSpan checkPeriod)
        {
            var consentTime = _settings.Read(settingsSection, key, defaultValue);
            return DateTime.UtcNow.Subtract(consentTime) <= checkPeriod;
        }
    }
}
