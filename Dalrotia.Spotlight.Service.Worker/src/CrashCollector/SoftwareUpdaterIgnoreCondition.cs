/*
 * Ignore condition for the software updater provider that is not met on its first evaluation and
 * is met on every later one. The first call finds no stored date under the SoftwareUpdate settings
 * section, writes the current UTC time there, and returns false. Later calls find that date and
 * return true. The result therefore depends on persistent global settings, not on the instance.
 */
using System;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Worker.CrashCollector
{
    [ExportEx(typeof(IProviderIgnoreCondition))]
    internal class SoftwareUpdaterIgnoreCondition : IProviderIgnoreCondition
    {
        private const string LastAllowedProductEventReportDateKey = "LastAllowedProductEventReportDate";

        private readonly IGlobalSettings _globalSettings;
        private readonly IClock _clock;

        public SoftwareUpdaterIgnoreCondition(IGlobalSettings globalSettings, IClock clock)
        {
            _globalSettings = globalSettings;
            _clock = clock;
        }

        public string ProviderName => ProviderNames.SoftwareUpdater;

        public bool IsMet()
        {
            var storedDate = _globalSettings.Read<DateTime?>(SettingsSections.SoftwareUpdate, LastAllowedProductEventReportDateKey, null);

            // Only the presence of a stored value matters here. The stored date is never compared
            // with the clock.
            if (storedDate.HasValue)
            {
                return true;
            }

            // Writing before returning false is what makes later calls return true.
            _globalSettings.Write(SettingsSections.SoftwareUpdate, LastAllowedProductEventReportDateKey, _clock.UtcNow);
            return false;
        }
    }
}
