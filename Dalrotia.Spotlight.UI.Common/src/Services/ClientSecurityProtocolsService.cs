/*
 * Changes the host's TLS protocol configuration: EnforceTls12OrAbove sends no arguments, and
 * RestoreConfiguration sends the earlier setup to put back. Each call goes out under its method
 * name, and the DefaultResponse is returned unchanged for the caller to check.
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
    [ExportEx(typeof(ISecurityProtocolsServiceClient))]
    public class ClientSecurityProtocolsService : ClientBaseService, ISecurityProtocolsServiceClient
    {
        public ClientSecurityProtocolsService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side security protocols interface.
        /// </summary>
        protected override Type HostServiceType => typeof(ISecurityProtocolsServiceHost);

        public DefaultResponse EnforceTls12OrAbove()
        {
             // Uses the overload without arguments, so the host decides what enforcing TLS 1.2 or
             // above involves.
             return SendCommand<DefaultResponse>(nameof(EnforceTls12OrAbove));
        }

        public DefaultResponse RestoreConfiguration(SecurityProtocolsRestoreConfigurationArgs args)
        {
             // The configuration to restore is carried in the args object and goes to the host as
             // is.
             return SendCommand<DefaultResponse>(args, nameof(RestoreConfiguration));
        }
    }
}
