/*
 * Client-side proxy for the master scanner host service, sending start, cancel and status commands
 * by method name through the base class's SendCommand. It has the same shape as the master cleaner
 * client but targets the scanner host and returns scanner statistics.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Services
{
    [ExportEx(typeof(IMasterScannerServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientMasterScannerService
        : ClientBaseService, IMasterScannerServiceClient
    {
        public ClientMasterScannerService(IClientCommunicationService communicationService) 
            : base(communicationService)
        {
        }

        /// <summary>
        /// Changing this type sends the same commands to a different host contract.
        /// </summary>
        protected override Type HostServiceType => typeof (IMasterScannerServiceHost);

        public DefaultResponse Cancel()=>
             SendCommand<DefaultResponse>(nameof(Cancel));

        /// <summary>
        /// Status is wrapped in the same generic response as the cleaner's, typed here with
        /// MasterScannerStatistics.
        /// </summary>
        public MasterServiceStatusResponse<MasterScannerStatistics> GetStatus() =>
             SendCommand<MasterServiceStatusResponse<MasterScannerStatistics>>(nameof(GetStatus));

        public DefaultResponse Start(MasterServiceStartArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(Start));
    }
}
