using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus
{
    /// <summary>
    /// The tray's antivirus status: real-time protection from the Guard module (Av on the older
    /// antivirus' backend, which reports the Guard under that name), the days since the last
    /// successful update and whether the Guard's settings need a password.
    /// </summary>
    [ExportEx(typeof(IAntivirusStatusProvider))]
    internal sealed class AntivirusStatusProvider : IAntivirusStatusProvider
    {
        private readonly IProtectionModulesStatus _protectionStatus;
        private readonly IAntivirusModel _antivirus;
        private readonly IClock _clock;

        public AntivirusStatusProvider(IProtectionModulesStatus protectionStatus, IAntivirusModel antivirus, IClock clock)
        {
            _protectionStatus = protectionStatus;
            _antivirus = antivirus;
            _clock = clock;
        }

        /// <summary>
        /// Empty while the antivirus reports no Guard module. With no known update the days stay 0.
        /// </summary>
        public Maybe<AntivirusStatus> GetStatus()
        {
            return _protectionStatus.GetStatus()
                .FirstOrNone(module => module.Module == AntivirusModule.Guard || module.Module == AntivirusModule.Av)
                .Select(guard => new AntivirusStatus
                {
                    RealtimeProtectionStatus = ToRealtimeProtectionStatus(guard.Status),
                    LastUpdateDaysAgo = _antivirus.GetLastUpdate().Select(lastUpdate => (int)(_clock.UtcNow - lastUpdate).TotalDays).ValueOr(0),
                    SettingsProtectionStatus = _antivirus.GetGuardSettingsProtection().Password
                        ? SettingsProtectionStatus.PasswordProtected
                        : SettingsProtectionStatus.Default
                });
        }

        private static RealtimeProtectionStatus ToRealtimeProtectionStatus(AntivirusModuleStatus status)
        {
            switch (status)
            {
                case AntivirusModuleStatus.Enabled:
                case AntivirusModuleStatus.Running:
                    return RealtimeProtectionStatus.Enabled;
                case AntivirusModuleStatus.Unknown:
                case AntivirusModuleStatus.Undetermined:
                    return RealtimeProtectionStatus.Unknown;
                default:
                    return RealtimeProtectionStatus.NotRunning;
            }
        }
    }
}
