/*
 * Client-side proxy for protection status, exported under IProtectionStatusServiceClient even
 * though the class name lacks the ServiceClient suffix the other clients use. It names
 * IProtectionStatusServiceHost as its host contract type and forwards each call's args and command
 * name to the inherited SendCommand.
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
    [ExportEx(typeof(IProtectionStatusServiceClient))]
    public class ClientProtectionStatusService : ClientBaseService, IProtectionStatusServiceClient
    {
        public ClientProtectionStatusService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IProtectionStatusServiceHost);

        #region IProtectionStatusServiceClient members

        public event EventHandler<ProtectionStatusChangedEventArgs> ProtectionStatusChanged;

        public ProtectionStatusResponse GetProtectionStatus(GetProtectionStatusArgs args)
        {
            return SendCommand<ProtectionStatusResponse>(args, "GetProtectionStatus");
        }

        /// <summary>
        /// Returns only a DefaultResponse; status changes are typed separately as
        /// ProtectionStatusChangedEventArgs on the ProtectionStatusChanged event.
        /// </summary>
        public DefaultResponse FixIssues(FixIssuesArgs args)
        {
            return SendCommand<DefaultResponse>(args, "FixIssues");
        }

        #endregion
    }
}
