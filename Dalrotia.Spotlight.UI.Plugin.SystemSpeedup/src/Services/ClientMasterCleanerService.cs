/*
 * Client-side proxy for the master cleaner host service: start, cancel and status calls are sent
 * by method name through the base class's SendCommand. It shares the start arguments and the
 * generic status wrapper with the master scanner client and differs only in the host contract and
 * the statistics type.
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
    [ExportEx(typeof(IMasterCleanerServiceClient), IfAlreadyExported.AppendNotKeyed)]
    public class ClientMasterCleanerService
        : ClientBaseService, IMasterCleanerServiceClient
    {
        /// <summary>
        /// Part of the client interface; nothing in this class raises it.
        /// </summary>
        public event EventHandler<MasterCleanerProgressArgs> ProgressChanged;

        public ClientMasterCleanerService(IClientCommunicationService communicationService) 
            : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof (IMasterCleanerServiceHost);

        /// <summary>
        /// Takes the same MasterServiceStartArgs type as the scanner client's Start.
        /// </summary>
        public DefaultResponse Start(MasterServiceStartArgs args) =>
            SendCommand<DefaultResponse>(args, nameof(Start));

        public DefaultResponse Cancel() =>
            SendCommand<DefaultResponse>(nameof(Cancel));

        /// <summary>
        /// The generic status response is closed over the cleaner statistics, so callers receive
        /// typed cleaner figures.
        /// </summary>
        public MasterServiceStatusResponse<MasterCleanerStatistics> GetStatus()=>
             SendCommand<MasterServiceStatusResponse<MasterCleanerStatistics>>(nameof(GetStatus));
    }
}
