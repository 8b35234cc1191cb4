/*
 * Client proxy for the state model host behind logout detection, registered under both
 * IStateModelServiceClient and IStateModelServiceBase. Each method passes its own name, with no
 * arguments, to the inherited SendCommand. One asks whether to start the flow, one marks the flow
 * complete, and one increments the count of times the login page was shown.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.LogoutDetection;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.LogoutDetection
{
    [ExportEx(typeof(IStateModelServiceClient))]
    [ExportEx(typeof(IStateModelServiceBase))]
    internal class StateModelServiceClient : ClientBaseService, IStateModelServiceClient
    {
        public StateModelServiceClient(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IStateModelServiceHost);

        public ShouldStartFlowResponse ShouldStartFlow()
        {
            return SendCommand<ShouldStartFlowResponse>(nameof(ShouldStartFlow));
        }

        public DefaultResponse CompleteFlow()
        {
            return SendCommand<DefaultResponse>(nameof(CompleteFlow));
        }

        public DefaultResponse IncreaseLoginPageShownCount()
        {
            return SendCommand<DefaultResponse>(nameof(IncreaseLoginPageShownCount));
        }
    }
}
