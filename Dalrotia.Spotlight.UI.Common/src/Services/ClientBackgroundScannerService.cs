/*
 * IPC client for the background scanner host service. HostServiceType tells the base class which
 * host interface the commands address, and each method sends a parameterless command through
 * SendCommand and returns the typed response. It is exported under both the client and the base
 * interface.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IBackgroundScannerServiceClient))]
    [ExportEx(typeof(IBackgroundScannerServiceBase))]
    public class ClientBackgroundScannerService : ClientBaseService, IBackgroundScannerServiceClient
    {
        public ClientBackgroundScannerService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IBackgroundScannerServiceHost);

        #region Implementation of IBackgroundScannerServiceClient

        public DefaultResponse ClearResults() => SendCommand<DefaultResponse>();

        public BackgroundScannerGetFindingsResponse GetFindings() => SendCommand<BackgroundScannerGetFindingsResponse>();
        #endregion
    }
}
