/*
 * Builds the two predefined antivirus scan definitions, a daily process scan and a weekly quick
 * scan, which the jobs updater matches scheduler tasks against. The constructor computes every
 * schedule once, so later changes to settings or the install date are not seen through Scans. Each
 * time is the install date's UTC time of day plus a delay in seconds read from scheduler settings.
 * Without an install date, fixed local hours converted to UTC are used instead, and the quick
 * scan's weekday falls back to Saturday.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [ExportEx(typeof(IPredefinedScheduledScans))]
    public class PredefinedScheduledScans : IPredefinedScheduledScans
    {
        /// <summary>
        /// Default offset of the quick scan from the install time, overridable in seconds through
        /// the "AvScheduledQuickScanDelay" setting.
        /// </summary>
        private readonly TimeSpan _quickScanDefaultDelay = TimeSpan.FromMinutes(30);
        /// <summary>
        /// A zero delay starts the process scan at the install time of day unless
        /// "AvScheduledProcessScanDelay" overrides it.
        /// </summary>
        private readonly TimeSpan _processScanDefaultDelay = TimeSpan.FromMinutes(0);
        private readonly List<PredefinedScheduledScan> _predefinedScheduledJobs;
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;
        private readonly IGlobalSettings _settings;

        public PredefinedScheduledScans(ISpotlightInstallationDate spotlightInstallationDate, IGlobalSettings settings)
        {
            _spotlightInstallationDate = spotlightInstallationDate;
            _settings = settings;

        // Both times derive from the install time-of-day in UTC, so different installs spread
        // their scans over the day rather than all starting at once.
        _predefinedScheduledJobs = new List<PredefinedScheduledScan>
        {
            new PredefinedScheduledScan
            {
                // The jobs updater also compares this name and "Quick scan" literally in its
                // legacy-task check, so renaming either one breaks that match.
                TaskName = "Active process scan",
                Profile = AvScanProfile.Processes,
                Schedule = new TaskSchedule
                {
                    Frequency = TaskFrequency.Daily,
                    CatchMissed = true,
                    Time = GetActiveProcessScanScheduledTimeOfDay(),
                    RunWhenIdle = true
                }
            },
            new PredefinedScheduledScan
            {
                TaskName = "Quick scan",
                Profile = AvScanProfile.Quick,
                Schedule = new TaskSchedule
                {
                    Frequency = TaskFrequency.Weekly,
                    Days = GetQuickScanScheduledDayOfWeek(),
                    CatchMissed = true,
                    Time = GetQuickScanScheduledTimeOfDay(),
                    RunWhenIdle = true
                }
            }
        };
        }

        /// <summary>
        /// Returns the list built in the constructor; it is not rebuilt on each read.
        /// </summary>
        public IEnumerable<PredefinedScheduledScan> Scans => _predefinedScheduledJobs;

        private TimeSpan GetQuickScanScheduledTimeOfDay()
        {
            // When _settings is null, the ?? falls back to the default; the value is in seconds,
            // so the 30-minute default is 1800.
            var delayInSeconds = _settings?.Read(Dalrotia.Spotlight.Common.Utils.Settings.SettingsSections.Scheduler, "AvScheduledQuickScanDelay",
                                     (int) _quickScanDefaultDelay.TotalSeconds) ??
                                 (int) _quickScanDefaultDelay.TotalSeconds;

            // For example, an install at 14:10 UTC with the 1800-second default gives 14:40;
            // without an install date the time is 02:00 local, converted to UTC.
            return _spotlightInstallationDate
                .Value
                .Match(
                    date => date.ToUniversalTime().TimeOfDay.Add(TimeSpan.FromSeconds(delayInSeconds)),
                    () => GetScheduledTimeOfDay(2));
        }

        private TaskWeekDays GetQuickScanScheduledDayOfWeek()
        {
            // Enum.Parse takes the DayOfWeek name, so TaskWeekDays must have members with the same
            // names. The day comes from the date as stored, without UTC conversion, so it can
            // differ from the UTC day behind the time.
            return _spotlightInstallationDate
                .Value
                .Match(
                    date => (TaskWeekDays)Enum.Parse(typeof(TaskWeekDays), date.DayOfWeek.ToString()),
                    () => TaskWeekDays.Saturday);
        }

        private TimeSpan GetActiveProcessScanScheduledTimeOfDay()
        {
            // Same read as the quick scan, but with the process-scan key and a default of zero
            // seconds.
            var delayInSeconds = _settings?.Read(Dalrotia.Spotlight.Common.Utils.Settings.SettingsSections.Scheduler, "AvScheduledProcessScanDelay",
                                     (int) _processScanDefaultDelay.TotalSeconds) ??
                                 (int) _processScanDefaultDelay.TotalSeconds;

            // The fallback is 01:00 local, one hour before the quick scan's fallback.
            return _spotlightInstallationDate
                .Value
                .Match(
                    date => date.ToUniversalTime().TimeOfDay.Add(TimeSpan.FromSeconds(delayInSeconds)),
                    () =>
                        GetScheduledTimeOfDay(1));
        }

        /// <summary>
        /// Uses date 0001-01-01, so the UTC conversion applies that date's offset, not today's; a
        /// daylight-saving shift is not reflected.
        /// </summary>
        private static TimeSpan GetScheduledTimeOfDay(int hour)
            => new DateTime(1, 1, 1, hour, 0, 0, DateTimeKind.Local).ToUniversalTime().TimeOfDay;
    }
}
