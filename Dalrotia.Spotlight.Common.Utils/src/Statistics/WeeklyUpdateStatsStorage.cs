/*
 * Persists weekly update statistics and version strings as values under one fixed
 * HKEY_LOCAL_MACHINE key through IRegistry. Counters are DWORD values named by concatenating the
 * updater type and statistic names. Versions are strings that read back as empty when missing, and
 * the start date is stored as a formatted string. Constructing an instance writes the current UTC
 * time as the start date whenever no readable one is stored, and Reset clears the counters and
 * versions for a new period.
 */
using System;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Utils.Statistics
{
    [ExportEx(typeof(IWeeklyUpdateStatsStorage))]
    public class WeeklyUpdateStatsStorage : IWeeklyUpdateStatsStorage
    {
        /// <summary>
        /// The format keeps only whole seconds, so fractions of a second are lost on the round
        /// trip.
        /// </summary>
        public const string DateTimeFormat = "yyyy.MM.dd HH:mm:ss";
        private const string UpdateRegistryKey = @"HKEY_LOCAL_MACHINE\Software\Dalrotia\Security\Update";

        private readonly IRegistry _registry;
        private readonly IClock _clock;

        public string OldVersion
        {
            get
            {
                return _registry.GetValue(UpdateRegistryKey, "OldVersion", string.Empty).ToString();
            }
            set
            {
                _registry.SetValue(UpdateRegistryKey, "OldVersion", value, RegistryValueKind.String);
            }
        }

        public string NewVersion
        {
            get
            {
                return _registry.GetValue(UpdateRegistryKey, "NewVersion", string.Empty).ToString();
            }
            set
            {
                _registry.SetValue(UpdateRegistryKey, "NewVersion", value, RegistryValueKind.String);
            }
        }

        public string AttemptedUpdateVersion
        {
            get
            {
                return _registry.GetValue(UpdateRegistryKey, "AttemptedUpdateVersion", string.Empty).ToString();
            }
            set
            {
                _registry.SetValue(UpdateRegistryKey, "AttemptedUpdateVersion", value, RegistryValueKind.String);
            }
        }

        public DateTime StartDate
        {
            get
            {
                string rawValue = _registry.GetValue(UpdateRegistryKey, "StartDate", string.Empty).ToString();
                // Parsing uses DateTime.TryParse with the current culture. A missing or
                // unparseable value becomes DateTime.MinValue, which the constructor treats as
                // unset. The parsed value carries no UTC kind.
                return DateTime.TryParse(rawValue, out var result) ? result : DateTime.MinValue;
            }
            set
            {
                _registry.SetValue(UpdateRegistryKey, "StartDate", value.ToString(DateTimeFormat), RegistryValueKind.String);
            }
        }

        public WeeklyUpdateStatsStorage(IRegistry registry, IClock clock)
        {
            _registry = registry;
            _clock = clock;

            if(StartDate == DateTime.MinValue) //Date not set
            {
                StartDate = _clock.UtcNow;
            }
        }

        public int Get(UpdaterType updaterType, Statistic statistic)
        {
            // A missing value falls back to 0, so deleted counters read as zero. The cast expects
            // the DWORD that Set writes.
            return (int) _registry.GetValue(UpdateRegistryKey, $@"{updaterType.ToString()}{statistic}", 0);
        }

        public void Set(UpdaterType updaterType, Statistic statistic, int value)
        {
            _registry.SetValue(UpdateRegistryKey, $@"{updaterType.ToString()}{statistic}", value, RegistryValueKind.DWord);
        }

        public void Delete(UpdaterType updaterType, Statistic statistic)
        {
            _registry.DeleteValue(UpdateRegistryKey, $@"{updaterType.ToString()}{statistic}");
        }

        public void Reset(bool rememberUpdateVersion)
        {
            if(rememberUpdateVersion)
            {
                // This copy runs before the versions are deleted at the end of Reset; moving those
                // deletes earlier would copy the empty default instead.
                AttemptedUpdateVersion = NewVersion;
            }
            else
            {
                _registry.DeleteValue(UpdateRegistryKey, "AttemptedUpdateVersion");
            }

            foreach (UpdaterType updaterType in Enum.GetValues(typeof(UpdaterType)))
            {
                foreach (Statistic statistic in Enum.GetValues(typeof(Statistic)))
                {
                    // Every counter combination is removed, so each reads back as 0 afterwards.
                    Delete(updaterType, statistic);
                }
            }
            StartDate           = _clock.UtcNow; //Can't just Delete, as it would default to now each time
            
            // After these deletes, both version properties read as empty strings until they are
            // set again.
            _registry.DeleteValue(UpdateRegistryKey, "OldVersion");
            _registry.DeleteValue(UpdateRegistryKey, "NewVersion");
            
        }
    }
}
