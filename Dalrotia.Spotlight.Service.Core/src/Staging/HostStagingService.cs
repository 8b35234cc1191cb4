/*
 * Exposes the staging engine's run check to the host side. The constructor hands the communication
 * service to the base class, and each CanRun request is answered by asking the injected engine
 * whether the given operation may run now.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Core.Staging
{
    [ExportEx(typeof(IStagingServiceHost), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(IStagingServiceBase), IfAlreadyExported.AppendNotKeyed)]
    public class HostStagingService : HostBaseService, IStagingServiceHost
    {
        private readonly IStagingEngine _staging;

        public HostStagingService(IHostCommunicationService communicationService,
            IStagingEngine staging)
            : base(communicationService)
        {
            _staging = staging;
        }

        /// <summary>
        /// Tells the base class which client-side service contract this host service pairs with.
        /// </summary>
        protected override Type ClientServiceType => typeof(IStagingServiceClient);

        public StagingCanRunResponse CanRun(StagingCanRunArgs args)
        {
            // The response code is Success in every case, so a refusal shows only as CanRun being
            // false.
            return new StagingCanRunResponse
            {
                Response = EResponse.Success, 
                CanRun = _staging.CanRun(args.Operation)
            };
        }
    }
}
