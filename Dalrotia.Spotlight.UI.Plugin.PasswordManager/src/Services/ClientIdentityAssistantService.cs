/*
 * A client proxy whose HostServiceType is IIdentityAssistantServiceHost. Each method sends an
 * empty DefaultArgs through the inherited SendCommand, and the methods differ only in the response
 * type they request: license, support flag, dashboard path or tile action. Callers such as
 * IdentityAssistantLogic read the Response status and Data of the returned DefaultResponse values.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Services
{
    [ExportEx(typeof(IIdentityAssistantServiceClient))]
    public class ClientIdentityAssistantService
        : ClientBaseService, IIdentityAssistantServiceClient
    {
        public ClientIdentityAssistantService(IClientCommunicationService communicationService)
            : base(communicationService)
        {

        }

        protected override Type HostServiceType => typeof(IIdentityAssistantServiceHost);

        /// <summary>
        /// All four calls pass identical arguments; in this class only the generic response type
        /// tells them apart.
        /// </summary>
        public DefaultResponse<IdentityAssistLicense> GetLicense()
        {
            return SendCommand<DefaultResponse<IdentityAssistLicense>>(new DefaultArgs());            
        }

        public DefaultResponse<bool> IsSupported()
        {
            return SendCommand<DefaultResponse<bool>>(new DefaultArgs());
        }

        public DefaultResponse<string> GetDashboardPath()
        {
            return SendCommand<DefaultResponse<string>>(new DefaultArgs());
        }

        public DefaultResponse<TileAction> GetTileAction()
        {
            return SendCommand<DefaultResponse<TileAction>>(new DefaultArgs());
        }
    }
}
