/*
 * Reports whether the current active user's last smart scan start, read from that user's settings,
 * lies more than 30 days back. Missing data at either level, meaning no active user or no stored
 * timestamp, makes the condition met.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions
{
    [Export(typeof(ISmartScanNotRunDuringPast30DaysCondition))]
    internal sealed class SmartScanNotRunDuringPast30DaysCondition : ISmartScanNotRunDuringPast30DaysCondition
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IClock _clock;

        public SmartScanNotRunDuringPast30DaysCondition(ISettingsFactory settingsFactory, IClock clock)
        {
            _settingsFactory = settingsFactory;
            _clock = clock;
        }

        public bool IsMet()
        {
            // Match runs the first delegate when the active user's settings exist, and runs the
            // second, which returns true, when there is no user.
            return _settingsFactory.GetCurrentActiveUser().Match(delegate(ISettings settings)
            {
                if (settings.Read<DateTime?>(SettingsSections.SMARTSCAN, "LastScanStartUtc", null) is
                    DateTime lastScanStart)
                {
                    // Uses UtcNow rather than local Now, and both dates are cut to midnight, so a
                    // scan 31 calendar days back passes and one 30 days back does not.
                    var date = _clock.UtcNow.Date;
                    TimeSpan sinceLastScan = date.Subtract(lastScanStart.Date);
                    return sinceLastScan > TimeSpan.FromDays(30.0);
                }

                return true;
            }, () => true);
        }
    }
}
