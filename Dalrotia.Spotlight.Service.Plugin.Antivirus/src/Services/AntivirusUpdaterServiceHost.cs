/*
 * Exposes the antivirus updater to a client process: reporting update status, starting an update
 * and fixing update errors. The status is built fresh from the updater's current properties each
 * time a client asks for it. It is also built whenever the updater raises StatusChanged, and that
 * snapshot is sent through SendEvent under the name UpdateStatusChanged. Start results are logged
 * and mapped to Ok or Error.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusUpdaterServiceHost))]
    public class AntivirusUpdaterServiceHost : HostBaseService, IAntivirusUpdaterServiceHost
    {
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AntivirusUpdaterServiceHost>(Component.SpotAgent);

        public AntivirusUpdaterServiceHost(IHostCommunicationService communicationService, IAntivirusUpdater antivirusUpdater) : base(communicationService)
        {
            _antivirusUpdater = antivirusUpdater;
            // The subscription is never removed, so every updater status change is pushed to the
            // client for the life of this host.
            _antivirusUpdater.StatusChanged += OnStatusChanged;
        }

        protected override Type ClientServiceType => typeof(IAntivirusUpdaterServiceClient);

        public event EventHandler<AntivirusUpdaterStatusNotificationArgs> UpdateStatusChanged;

        public AntivirusUpdateStatusResponse GetUpdateStatus()
        {
            var status = CreateUpdateStatus();

            _logger.Verbose("Last Update: {LastUpdate} (Is updating: {IsUpdating} -> {Progress})",
                status.LastUpdate,
                status.IsUpdating,
                status.Percentage);

            // Always Ok; callers tell a running update from an idle one by IsUpdating and
            // Percentage.
            return new AntivirusUpdateStatusResponse
            {
                Response = EResponse.Ok,
                UpdateStatus = status
            };
        }

        public DefaultResponse StartUpdate(AntivirusUpdaterArgs args)
        {
            _logger.Verbose("Starting antivirus update...");
            // ForceUpdate is handed to the updater as is; a false return is logged as an error and
            // answered with Error.
            var result = _antivirusUpdater.StartUpdate(args.ForceUpdate);
            if (result)
            {
                _logger.Verbose("Antivirus update started successfuly.");
            }
            else
            {
                _logger.Error("Antivirus update failed.");
            }

            return new DefaultResponse() { Response = result ? EResponse.Ok : EResponse.Error };
        }

        public DefaultResponse FixUpdateErrors()
        {
            _antivirusUpdater.FixUpdateErrors();
            // Ok is returned whatever FixUpdateErrors achieved, since that call gives back no
            // result.
            return DefaultResponse.Ok;
        }

        /// <summary>
        /// The type name is written in full so it resolves to the Services namespace type. The four
        /// updater members are read one after another, so during a running update the values can
        /// come from slightly different moments.
        /// </summary>
        private Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services.AntivirusUpdateStatus CreateUpdateStatus()
            => new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services.AntivirusUpdateStatus
            {
                IsUpdating = _antivirusUpdater.IsUpdating,
                LastUpdate = _antivirusUpdater.GetLastSuccessfulUpdateTimestamp(),
                Percentage = _antivirusUpdater.UpdateProgress,
                LastUpdateResult = _antivirusUpdater.LastUpdateResult
            };

        private void OnStatusChanged(object sender, EventArgs args)
        {
            _logger.Verbose("Updater status changed");
            SendEvent(nameof(UpdateStatusChanged), new AntivirusUpdaterStatusNotificationArgs
            {
                Status = CreateUpdateStatus()
            });
        }
    }
}
