/*
 * Decides whether the update notification may be offered based on when Smart Scan last started. It
 * fetches the active user's settings through the settings factory, reads the stored scan start
 * time from the Smart Scan section and compares its date with the injected clock's current UTC
 * date.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.State.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification.Conditions
{
    [ExportEx(typeof(ISmartScanNotRunDuringPast14DaysCondition))]
    internal sealed class SmartScanNotRunDuringPast14DaysCondition : ISmartScanNotRunDuringPast14DaysCondition
    {
        private readonly ISettingsFactory _settingsFactory;
        private readonly IClock _clock;

        public SmartScanNotRunDuringPast14DaysCondition(ISettingsFactory settingsFactory, IClock clock)
        {
            _settingsFactory = settingsFactory;
            _clock = clock;
        }

        public bool IsMet()
        {
            // Match runs the first lambda with the user's settings when there is an active user,
            // and the second lambda otherwise.
            var activeUser = _settingsFactory.GetCurrentActiveUser();

            // With no active user, or no recorded scan, the condition counts as met.
            return activeUser.Match(settings =>
                                    {
                                        var lastScanTimestamp = settings.Read<DateTime?>(SettingsSections.SMARTSCAN, "LastScanStartUtc");

                                        if (lastScanTimestamp.HasValue)
                                        {
                                            // Both sides are cut to midnight, so time of day is
                                            // ignored: a scan on the 1st at 23:59 with now on the
                                            // 16th at 00:01 gives 15 days, which is met.
                                            var nowUtc = _clock.UtcNow.Date;

                                            // Calendar days in UTC, strictly more than 14: a scan
                                            // exactly 14 days ago still blocks.
                                            return nowUtc.Subtract(lastScanTimestamp.Value.Date) > TimeSpan.FromDays(14);
                                        }

                                        return true;
                                    },
                                    () => true);
        }
    }
}
