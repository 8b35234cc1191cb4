/*
 * Gets and sets the smart scan schedule kept by the host. GetSchedule sends only its command name,
 * while SetSchedule sends the new schedule in its args. Both return the host's response unchanged.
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
    [ExportEx(typeof(ISmartScanSchedulerServiceClient))]
    public class ClientSmartScanSchedulerService : ClientBaseService, ISmartScanSchedulerServiceClient
    {
        public ClientSmartScanSchedulerService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side smart scan scheduler interface.
        /// </summary>
        protected override Type HostServiceType => typeof(ISmartScanSchedulerServiceHost);

        public SmartScanSchedulerGetScheduleResponse GetSchedule()
        {
            // No arguments are needed, because the host holds the single schedule being read.
            return SendCommand<SmartScanSchedulerGetScheduleResponse>(nameof(GetSchedule));
        }

        public DefaultResponse SetSchedule(SmartScanSchedulerSetScheduleArgs args)
        {
            // The whole schedule travels in SmartScannerSetScheduleArgs, and the outcome comes
            // back only as a DefaultResponse status.
            return SendCommand<DefaultResponse>(args, nameof(SetSchedule));
        }
    }
}
