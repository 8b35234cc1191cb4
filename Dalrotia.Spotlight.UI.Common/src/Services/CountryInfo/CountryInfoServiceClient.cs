/*
 * Client proxy that asks the host for country information: GetCountryInfo passes its own method
 * name to the inherited SendCommand and returns the typed response, and HostServiceType gives the
 * base class ICountryInfoServiceHost as the target contract.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo.Ipc;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.CountryInfo
{
    [ExportEx(typeof(ICountryInfoServiceClient))]
    public class CountryInfoServiceClient : ClientBaseService, ICountryInfoServiceClient
    {
        protected override Type HostServiceType { get; } = typeof(ICountryInfoServiceHost);

        public CountryInfoServiceClient(IClientCommunicationService communicationService)
            : base(communicationService)
        {
        }

        public GetCountryInfoResponse GetCountryInfo()
        {
            return SendCommand<GetCountryInfoResponse>(nameof(GetCountryInfo));
        }
    }
}
