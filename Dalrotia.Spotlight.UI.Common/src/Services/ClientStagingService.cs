/*
 * Asks the host whether a staged item may run, sending StagingCanRunArgs under the command name
 * CanRun and returning the StagingCanRunResponse unchanged.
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
    /// <summary>
    /// Exported under the base staging interface too, so code that resolves either interface gets
    /// this client.
    /// </summary>
    [ExportEx(typeof(IStagingServiceClient))]
    [ExportEx(typeof(IStagingServiceBase))]
    public class ClientStagingService : ClientBaseService, IStagingServiceClient
    {
        public ClientStagingService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IStagingServiceHost);
        
        public StagingCanRunResponse CanRun(StagingCanRunArgs args)
        {
            // The host makes the decision, and this method adds no local check.
            return SendCommand<StagingCanRunResponse>(args, nameof(CanRun));
        }
    }
}
