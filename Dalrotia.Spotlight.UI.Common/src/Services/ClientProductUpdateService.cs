/*
 * Drives the product update flow on the host from the UI: it starts an update check, starts
 * download and install, asks whether the last update succeeded, and records that an update was
 * triggered. Every method takes no parameters but still sends a new DefaultArgs along with its own
 * name. Each returns the host's response without changing it.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IProductUpdateServiceClient))]
    public class ClientProductUpdateService : ClientBaseService, IProductUpdateServiceClient
    {
        public event EventHandler<UpdateCheckFinishedArgs> UpdateCheckFinished;

        public ClientProductUpdateService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side product update interface.
        /// </summary>
        protected override Type HostServiceType => typeof(IProductUpdateServiceHost);
        
        public DefaultResponse StartCheckForUpdates()
        {
            // A new DefaultArgs is built for each call, so the method takes no parameters yet
            // still uses the SendCommand overload that needs an argument object.
            return SendCommand<DefaultResponse>(new DefaultArgs(), nameof(StartCheckForUpdates));
        }

        public DefaultResponse StartDownloadAndInstall()
        {
            return SendCommand<DefaultResponse>(new DefaultArgs(), nameof(StartDownloadAndInstall));
        }

        public DefaultResponse<bool> WasUpdateSuccessful()
        {
            // The bool inside DefaultResponse<bool> carries the host's answer, while the wrapper
            // still carries the response status.
            return SendCommand<DefaultResponse<bool>>(new DefaultArgs(), nameof(WasUpdateSuccessful));
        }

        public DefaultResponse SetUpdateWasTriggered()
        {
            // Returns the host's response, so the caller can check the status to learn whether the
            // flag was recorded.
            return SendCommand<DefaultResponse>(new DefaultArgs(), nameof(SetUpdateWasTriggered));
        }
    }
}
