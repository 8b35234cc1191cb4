/*
 * IPC client for the cascading-messages URL parameters host service: GetUrlParameters sends a
 * parameterless command through the base class's SendCommand and returns the typed response.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(ICascadingMessagesUrlParamsServiceClient))]
    public class ClientCascadingMessagesUrlParamsService : ClientBaseService, ICascadingMessagesUrlParamsServiceClient
    {
        public ClientCascadingMessagesUrlParamsService(IClientCommunicationService communicationService) :
            base(communicationService)
        {
        }

        /// <summary>
        /// Tells the base class which host-side interface receives these commands; it must match
        /// the host contract.
        /// </summary>
        protected override Type HostServiceType => typeof(ICascadingMessagesUrlParamsServiceHost);

        #region Implementation of ICascadingMessagesUrlParamsServiceClient

        public StagingGetUrlParametersResponse GetUrlParameters() =>
            SendCommand<StagingGetUrlParametersResponse>();

        #endregion
    }
}
