using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Utils;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus
{
    /// <summary>
    /// The tray's antivirus actions, handed to the antivirus service hosts. Real-time protection
    /// is the Guard module, changed with the tray as the source.
    /// </summary>
    [ExportEx(typeof(IAntivirusModel))]
    internal sealed class AntivirusModel : IAntivirusModel
    {
        private readonly IAntivirusScannerServiceHost _scanner;
        private readonly IAntivirusModuleServiceHost _modules;
        private readonly IAntivirusUpdaterServiceHost _updater;
        private readonly IAntivirusUiLauncher _uiLauncher;

        public AntivirusModel(
            IAntivirusScannerServiceHost scanner,
            IAntivirusModuleServiceHost modules,
            IAntivirusUpdaterServiceHost updater,
            IAntivirusUiLauncher uiLauncher)
        {
            _scanner = scanner;
            _modules = modules;
            _updater = updater;
            _uiLauncher = uiLauncher;
        }

        /// <summary>
        /// The full scan profile for AntivirusFullScan, the quick one otherwise.
        /// </summary>
        public StartScanResponse StartScan(ScanProfileId scanProfileId)
        {
            var profile = scanProfileId == ScanProfileId.AntivirusFullScan ? AvScanProfile.Full : AvScanProfile.Quick;
            return _scanner.StartScan(new AntivirusScanArgs { Profiles = new[] { profile } });
        }

        public DefaultResponse ManageAntivirus()
        {
            return new DefaultResponse { Response = _uiLauncher.ManageAntivirus() ? EResponse.Ok : EResponse.Error };
        }

        public DefaultResponse UpdateAntivirus()
        {
            return _updater.StartUpdate(new AntivirusUpdaterArgs());
        }

        public DefaultResponse EnableRealtimeProtection()
        {
            return _modules.SetStatus(GuardStatus(AntivirusModuleStatus.Enabled, TimeSpan.Zero));
        }

        /// <summary>
        /// The Guard is turned off for the duration; the antivirus' enable timer turns it on again.
        /// </summary>
        public DefaultResponse SnoozeRealTimeProtection(TimeSpan duration)
        {
            return _modules.SetStatus(GuardStatus(AntivirusModuleStatus.Disabled, duration));
        }

        /// <summary>
        /// Whether turning the Guard off needs a password.
        /// </summary>
        public IsSetStatusProtectedResponse GetGuardSettingsProtection()
        {
            return _modules.IsSetStatusProtected(GuardStatus(AntivirusModuleStatus.Disabled, TimeSpan.Zero));
        }

        public Maybe<DateTime> GetLastUpdate()
        {
            return _updater.GetUpdateStatus().UpdateStatus.LastUpdate;
        }

        private static SetStatusArgs GuardStatus(AntivirusModuleStatus status, TimeSpan turnOffDuration)
        {
            return new SetStatusArgs
            {
                Module = AntivirusModule.Guard,
                Status = status,
                TurnOffDuration = turnOffDuration,
                Source = AntivirusActionSource.SystemTrayApp
            };
        }
    }
}
