/*
 * Forwards experiment queries from the UI to the host: each method hands its call to the inherited
 * SendCommand, passing its own name as the command, and returns the typed response unchanged.
 * Because of the two DryIoc exports, code that asks for either the client interface or the base
 * experiment interface gets this class.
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
    [ExportEx(typeof(IExperimentServiceClient))]
    [ExportEx(typeof(IExperimentServiceBase))]
    public class ClientExperimentService : ClientBaseService, IExperimentServiceClient
    {
        /// <summary>
        /// Ties this client to the host-side experiment interface that its commands belong to.
        /// </summary>
        protected override Type HostServiceType => typeof(IExperimentServiceHost);

        public ClientExperimentService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        public DefaultResponse<bool> IsParticipantOf(ExperimentArgs args)
        {
            // nameof turns into the literal text "IsParticipantOf", so renaming this method also
            // changes the command name that is sent.
            return SendCommand<DefaultResponse<bool>>(args, nameof(IsParticipantOf));
        }

        public GetExperimentsResponse GetExperiments()
        {
            // Sends no argument object, using the SendCommand overload that takes only the command
            // name.
            return SendCommand<GetExperimentsResponse>(nameof(GetExperiments));
        }
    }
}
