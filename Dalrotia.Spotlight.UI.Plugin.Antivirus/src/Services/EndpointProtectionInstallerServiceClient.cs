/*
 * Client for the endpoint protection installer host. Each method sends a command named after
 * itself through the base service's SendCommand and returns the typed response. The constructor
 * turns on strict event ordering for the communication service it receives. The class also
 * declares progress and status events for subscribers.
 */
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IEndpointProtectionInstallerServiceClient))]
    public class EndpointProtectionInstallerServiceClient : ClientBaseService, IEndpointProtectionInstallerServiceClient
    {
        public EndpointProtectionInstallerServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
            // Set on the communication service object itself, after the base constructor has
            // already run with it.
            communicationService.IsStrictEventOrdering = true;
        }

        public event EventHandler<ProgressChangedArgs> ProgressChanged;
        public event EventHandler<InstallationStatusChangedArgs> StatusChanged;

        /// <summary>
        /// Tells the base service which host interface the commands below address.
        /// </summary>
        protected override Type HostServiceType => typeof(IEndpointProtectionInstallerServiceHost);

        // --- IEndpointProtectionInstallerServiceClient ---
        public InstallationProgressResponse GetProgress()
        {
            // nameof ties the command string to the method name, so renaming any of these methods
            // changes what is sent.
            return SendCommand<InstallationProgressResponse>(nameof(GetProgress));
        }

        public InstallationStatusResponse GetStatus()
        {
            return SendCommand<InstallationStatusResponse>(nameof(GetStatus));
        }

        public DefaultResponse Install()
        {
            return SendCommand<DefaultResponse>(nameof(Install));
        }

        public DefaultResponse Cancel()
        {
            return SendCommand<DefaultResponse>(nameof(Cancel));
        }

        public DefaultResponse BlockInstallation()
        {
            return SendCommand<DefaultResponse>(nameof(BlockInstallation));
        }

        public DefaultResponse UnblockInstallation()
        {
            return SendCommand<DefaultResponse>(nameof(UnblockInstallation));
        }
    }
}
