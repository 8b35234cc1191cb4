/*
 * Client-side proxy for the updater, exported under IAntivirusUpdaterServiceClient with
 * IAntivirusUpdaterServiceHost as its host contract type. The status and error-fixing calls send
 * only a command name, while StartUpdate also sends its AntivirusUpdaterArgs, all through the
 * inherited SendCommand.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusUpdaterServiceClient))]
    public class AntivirusUpdaterServiceClient : ClientBaseService, IAntivirusUpdaterServiceClient
    {
        protected override Type HostServiceType { get; } = typeof(IAntivirusUpdaterServiceHost);

        public AntivirusUpdaterServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        #region IAntivirusUpdaterServiceClient members

        /// <summary>
        /// Carries AntivirusUpdaterStatusNotificationArgs, which is a different type from the
        /// AntivirusUpdateStatusResponse returned by GetUpdateStatus.
        /// </summary>
        public event EventHandler<AntivirusUpdaterStatusNotificationArgs> UpdateStatusChanged;

        public AntivirusUpdateStatusResponse GetUpdateStatus()
        {
            return SendCommand<AntivirusUpdateStatusResponse>("GetUpdateStatus");
        }

        public DefaultResponse StartUpdate(AntivirusUpdaterArgs args)
        {
            return SendCommand<DefaultResponse>(args, "StartUpdate");
        }

        /// <summary>
        /// Takes no arguments; the command name "FixUpdateErrors" alone selects the host operation.
        /// </summary>
        public DefaultResponse FixUpdateErrors()
        {
            return SendCommand<DefaultResponse>("FixUpdateErrors");
        }

        #endregion
    }
}
