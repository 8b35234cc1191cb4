/*
 * Reads registry data through the host. GetValue asks for a single value, chosen by
 * RegistryValueArgs, and GetValues asks for every value under a key given by RegistryKeyArgs. Each
 * call is sent under its own method name and returns the host's response.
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
    /// Exported under the base registry interface as well, so code that only needs the shared
    /// contract also gets this client.
    /// </summary>
    [ExportEx(typeof(IRegistryServiceBase))]
    [ExportEx(typeof(IRegistryServiceClient))]
    public class ClientRegistryService : ClientBaseService, IRegistryServiceClient
    {
        public RegistryGetValueResponse GetValue(RegistryValueArgs args)
        {
            // nameof gives "GetValue", so the command name is tied to this method's name.
            return SendCommand<RegistryGetValueResponse>(args, nameof(GetValue));
        }

        public RegistryGetValuesResponse GetValues(RegistryKeyArgs args)
        {
            return SendCommand<RegistryGetValuesResponse>(args, nameof(GetValues));
        }

        public ClientRegistryService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }
        
        /// <summary>
        /// Ties this client to the host-side registry interface.
        /// </summary>
        protected override Type HostServiceType => typeof(IRegistryServiceHost);
    }
}
