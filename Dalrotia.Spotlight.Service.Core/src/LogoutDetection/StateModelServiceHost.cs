/*
 * Exposes the logout-detection state model over the host communication service, registered under
 * both its host interface and the shared base interface. Each method forwards one call to
 * IStateModel and wraps the outcome in an Ok response, and ClientServiceType names
 * IStateModelServiceClient as the matching client contract.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.LogoutDetection;

namespace Dalrotia.Spotlight.Service.Core.LogoutDetection
{
    [ExportEx(typeof(IStateModelServiceHost))]
    [ExportEx(typeof(IStateModelServiceBase))]
    internal class StateModelServiceHost : HostBaseService, IStateModelServiceHost
    {
        private readonly IStateModel _stateModel;

        public StateModelServiceHost(IHostCommunicationService communicationService, IStateModel stateModel) : base(communicationService)
        {
            _stateModel = stateModel;
        }

        protected override Type ClientServiceType => typeof(IStateModelServiceClient);

        public ShouldStartFlowResponse ShouldStartFlow()
        {
            // Response is always Ok; the state model's answer travels in the ShouldStartFlow
            // field.
            return new ShouldStartFlowResponse
            {
                Response = EResponse.Ok,
                ShouldStartFlow = _stateModel.ShouldStartFlow()
            };
        }

        public DefaultResponse CompleteFlow()
        {
            // The reply is Ok once the state model call returns; it carries no result from the
            // state model.
            _stateModel.CompleteFlow();
            return DefaultResponse.Ok;
        }

        public DefaultResponse IncreaseLoginPageShownCount()
        {
            _stateModel.IncreaseLoginPageShownCount();
            return DefaultResponse.Ok;
        }
    }
}
