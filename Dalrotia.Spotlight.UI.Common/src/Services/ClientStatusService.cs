/*
 * Fetches the current status from the host by sending GetStatus with an empty DefaultArgs. It is
 * exported under both the client and the base status interfaces.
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
    [ExportEx(typeof(IStatusServiceClient))]
    [ExportEx(typeof(IStatusServiceBase))]
    public class ClientStatusService : ClientBaseService, IStatusServiceClient
    {
        public ClientStatusService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side status interface.
        /// </summary>
        protected override Type HostServiceType => typeof(IStatusServiceHost);
        
        public event EventHandler<StatusServiceArgs> StatusChanged;

        public StatusResponse GetStatus()
        {
            // A new DefaultArgs is built for each call to fill the argument slot of the
            // SendCommand overload used here.
            return SendCommand<StatusResponse>(new DefaultArgs(), nameof(GetStatus));
        }
    }
}
