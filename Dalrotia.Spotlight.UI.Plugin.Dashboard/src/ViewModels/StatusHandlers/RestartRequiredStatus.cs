/*
 * Status-bar handler for a pending restart, which claims the status when the last update reported
 * that a reboot is required or when protection is reported as misconfigured, and otherwise passes
 * the status down the chain. Its button opens a reboot confirmation dialog. The dialog's callback
 * records the user's choice in telemetry and, only on Yes, asks the reboot service client to
 * restart.
 */
using System;
using System.Threading.Tasks;

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Reboot;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Resources;

using DryIocAttributes;

using Serilog;


namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.StatusHandlers
{
    [ExportEx(null, null)]
    internal class RestartRequiredStatus : StatusHandler
    {
        /// <summary>
        /// Wrapped in Lazy so the reboot service client is resolved only when a restart is actually
        /// confirmed.
        /// </summary>
        private readonly Lazy<IRebootServiceClient> _reboot;
        private readonly ITranslationManager _translation;
        private readonly ITelemetryServiceClient _telemetry;
        private readonly IMessageBox _messageBox;

        public RestartRequiredStatus(
            Lazy<IRebootServiceClient> reboot,
            ITranslationManager translation,
            ITelemetryServiceClient telemetry,
            IMessageBox messageBox)
        {
            _reboot = reboot;
            _translation = translation;
            _telemetry = telemetry;
            _messageBox = messageBox;
            FixAction = ShowRebootDialog;
        }

        public override StatusBarStyle Style => StatusBarStyle.Warning;
        public override string Title => _translation.Translate("DashboardStateRestartRequiredTitle");
        public override string SubTitle => _translation.Translate("DashboardStateRestartRequiredSubTitle");
        public override string ButtonText => _translation.Translate("DashboardStateRestartRequiredButton");
        public override StatusHandler Handle(CombinedStatus status)
        {
            // MatchOrDefault yields false when the update or protection status carries no value,
            // so a missing status can never select this handler on its own.
            if (status.UpdateStatus.MatchOrDefault(u => u.LastUpdateResult == UpdateResult.RebootRequired, false) ||
                status.ProtectionStatus.MatchOrDefault(p => p == AntivirusOverallStatus.Misconfigured, false))
            {
                return this;
            }
            return base.Handle(status);
        }

        private Task ShowRebootDialog()
        {
            _telemetry.ButtonClick(new TelemetryButtonClickArgs
            {
                ButtonName = "reboot_required"
            });
            // The user's answer is handled later in OnRestartConfirmed, passed as the callback,
            // and this method returns an already completed task without waiting on that answer.
            _messageBox.Show(MessageBoxDialog.Reboot, OnRestartConfirmed);

            return Task.CompletedTask;
        }

        private void OnRestartConfirmed(ModalDialogResultEventArgs args)
        {
            // Only Yes reboots; No is recorded as a reboot-later click, and any other result is
            // ignored with no telemetry sent.
            if (args.Result == ModalDialogResult.Yes)
            {
                _telemetry.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "smart_scan_reboot_now"
                });
                Restart();
            }
            else if (args.Result == ModalDialogResult.No)
            {
                _telemetry.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "smart_scan_reboot_later"
                });
            }
        }

        private void Restart()
        {
            _reboot.Value.Reboot();
        }
    }
}
