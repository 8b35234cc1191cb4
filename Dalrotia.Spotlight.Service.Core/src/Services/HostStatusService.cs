/*
 * Exposes a status endpoint that always reports Ok with a successful response. It also pushes a
 * StatusChanged notification to clients whenever the privacy profile service finishes applying a
 * profile. That notification is sent by name through SendEvent, carrying the status from
 * GetStatus, so both paths report the same value.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IStatusServiceHost))]
    [ExportEx(typeof(IStatusServiceBase))]
    public class HostStatusService:HostBaseService, IStatusServiceHost
    {
        public event EventHandler<StatusServiceArgs> StatusChanged;
       

        protected override Type ClientServiceType => typeof(IStatusServiceClient);

        public HostStatusService(IHostCommunicationService communicationService, IPrivacyProfileServiceHost privacyProfileService) : base(communicationService)
        {
            // Each ApplyFinished raise produces one StatusChanged message; this class never
            // removes the handler.
            privacyProfileService.ApplyFinished += (sender, args) =>
            {
                var response = GetStatus();
                SendEvent(nameof(StatusChanged), new StatusServiceArgs() { StatusType = response.StatusType });
            };
        }
        public StatusResponse GetStatus()
        {
            return CreateStatusResponse(Common.Interface.Response.StatusType.Ok);
        }
        private static StatusResponse CreateStatusResponse(Common.Interface.Response.StatusType statusType)
        {
            return new StatusResponse
            {
                Response = EResponse.Successful,
                StatusType = statusType
            };
        }
    }
}
