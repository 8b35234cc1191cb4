/*
 * Handles the start_av_scan notification action. It starts a custom scan of the trigger's RootPath
 * under the trigger's ScanName, then opens the main UI on the antivirus page through the base
 * process launcher.
 */
using Dalrotia.Spotlight.Common.Interface.CommandLine;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Service.Core.Notifications;
using Dalrotia.Spotlight.Service.Core.Utils;
using Dalrotia.Spotlight.Service.Core.Utils.CommandLine;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Notifications
{
    [ExportEx(typeof(INotificationActionHandler))]
    public class AvScanActionHandler : ProcessLauncherBase, INotificationActionHandler
    {
        private readonly IAntivirusScanner _antivirusScanner;

        private readonly string _supportedCommand = "start_av_scan";

        public AvScanActionHandler(IAntivirusScanner antivirusScanner, IImpersonate impersonate) : base(impersonate)
        {
            _antivirusScanner = antivirusScanner;
        }

        public bool CanHandle(Trigger trigger, NotificationAction action)
        {
            // StartAvScan reads both trigger parameters with the indexer, so this check keeps
            // Handle from reaching a missing key. A null action returns false.
            return action?.Command == _supportedCommand && trigger.Parameters.ContainsKey("RootPath") && trigger.Parameters.ContainsKey("ScanName");
        }

        public void Handle(Trigger trigger, NotificationAction action)
        {
            // Only the command is checked again here, so callers must call CanHandle first to be
            // sure the parameters exist.
            if (action.Command == _supportedCommand)
            {
                StartAvScan(trigger);
                StartMainUi(CommandLineActionId.ManageAntivirus);
            }
        }

        private void StartAvScan(Trigger trigger)
        {
            // The scan is sent as a scheduled scan with the custom profile and exactly one
            // location, the trigger's RootPath.
            _antivirusScanner.StartScan(new AntivirusScanArgs()
            {
                Name = trigger.Parameters["ScanName"],
                ScanType = AvScanType.ScheduledScan,
                Profiles = new[] { AvScanProfile.Custom },
                Locations = new[] { trigger.Parameters["RootPath"] }
            });
        }
    }
}
