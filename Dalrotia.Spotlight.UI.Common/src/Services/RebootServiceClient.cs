/*
 * Client proxy whose single method, Reboot, passes its own name to the inherited SendCommand for
 * the IRebootServiceHost contract and returns the host's default response.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Reboot;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IRebootServiceClient))]
    internal class RebootServiceClient: ClientBaseService, IRebootServiceClient
    {
        public RebootServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IRebootServiceHost);

        public DefaultResponse Reboot()
        {
            return SendCommand<DefaultResponse>(nameof(Reboot));
        }
    }
}
