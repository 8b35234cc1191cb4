namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching
{
    using System;
    using Dalrotia.Spotlight.Common.Utils;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Common.Utils.Timer;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
    using DryIocAttributes;

    /// <summary>
    /// The products waiting for a reboot to finish their update are kept locally and make a scan
    /// report them up to date. Once the machine has restarted since they were recorded, those
    /// updates are done and the list is outdated, so it is cleared.
    /// </summary>
    [ExportEx(typeof(IOpswatLocalCacheInvalidator))]
    internal sealed class OpswatLocalCacheInvalidator : IOpswatLocalCacheInvalidator
    {
        private const string LastBootTimeEntry = "LastBootTimeUtc";

        /// <summary>
        /// The start time worked out from the clock and the uptime drifts a little with clock
        /// adjustments, so two readings this close apart are the same start.
        /// </summary>
        private static readonly TimeSpan SameBootTolerance = TimeSpan.FromMinutes(1);

        private readonly IUpdateOnRebootCache _updateOnRebootCache;
        private readonly IGlobalSettings _settings;
        private readonly IWindowsInfo _windowsInfo;
        private readonly IClock _clock;

        public OpswatLocalCacheInvalidator(IUpdateOnRebootCache updateOnRebootCache, IGlobalSettings settings,
            IWindowsInfo windowsInfo, IClock clock)
        {
            _updateOnRebootCache = updateOnRebootCache;
            _settings = settings;
            _windowsInfo = windowsInfo;
            _clock = clock;
        }

        public void InvalidateIfOutdated()
        {
            var bootTime = _clock.UtcNow - _windowsInfo.Uptime;
            var recordedBootTime = _settings.Read<DateTime?>(SettingsSections.SoftwareUpdaterSettings, LastBootTimeEntry, null);
            if (recordedBootTime.HasValue && (bootTime - recordedBootTime.Value).Duration() <= SameBootTolerance)
            {
                return;
            }

            // Nothing recorded yet: the list may have been written since this start, so it is kept.
            if (recordedBootTime.HasValue)
            {
                _updateOnRebootCache.Clear();
            }

            _settings.Write(SettingsSections.SoftwareUpdaterSettings, LastBootTimeEntry, bootTime);
        }
    }
}
