/*
 * Client-side proxy exported under IAntivirusProductInformationServiceClient, whose single call
 * requests product information from the IAntivirusProductInformationServiceHost contract through
 * the inherited SendCommand.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Services
{
    [ExportEx(typeof(IAntivirusProductInformationServiceClient))]
    public class AntivirusProductInformationServiceClient : ClientBaseService, IAntivirusProductInformationServiceClient
    {
        public AntivirusProductInformationServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        protected override Type HostServiceType { get; } = typeof(IAntivirusProductInformationServiceHost);

        #region IAntivirusProductInformationServiceClient members

        public AntivirusProductInformationResponse GetEppProductInformation()
        {
            // Uses the SendCommand overload without an argument object, so only the command name
            // string identifies the request and renaming it changes what is sent.
            return SendCommand<AntivirusProductInformationResponse>("GetEppProductInformation");
        }

        #endregion
    }
}
