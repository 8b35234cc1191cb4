/*
 * Client for the remediation host. Its single command, GetStatus, is sent through the base service
 * under the method's own name and comes back as a RemediationResponse. It also declares a
 * StatusChanged event.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IRemediationServiceClient))]
    public class RemediationServiceClient : ClientBaseService, IRemediationServiceClient
    {
        /// <summary>
        /// Unlike the installer client, this one passes the communication service on without
        /// changing any of its settings.
        /// </summary>
        public RemediationServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }
        protected override Type HostServiceType => typeof(IRemediationServiceHost);
        public event EventHandler<RemediationStatusEventArgs> StatusChanged;

        // --- IRemediationServiceClient ---
        public RemediationResponse GetStatus()
        {
            // The command string comes from nameof, so renaming the method renames the command.
            return SendCommand<RemediationResponse>(nameof(GetStatus));
        }
    }
}
